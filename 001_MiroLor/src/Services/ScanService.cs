/*
 * Contract for an asynchronous scan whose task completes with a string.
 */
using System.Threading.Tasks;

namespace MiroLor.Services
{
    public interface ScanService
    {
        Task<string> ScanAsync();
    }
}
