/*
 * Wraps the platform barcode scanner resolved through DependencyService and turns any failure into
 * an empty result instead of an exception.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiroLor.Services
{
    class CameraService
    {
        public async Task<string> barcodeScan()
        {
            string result = string.Empty;

            // If no ScanService implementation is registered, Get returns null and the resulting
            // exception is caught here too.
            try
            {
                result = await DependencyService.Get<ScanService>().ScanAsync();
            }
            catch (Exception err)
            {
                Console.WriteLine(err.ToString());
            }

            return result;
        }
    }
}
