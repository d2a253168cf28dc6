/*
 * Shows an image in a popup, but only after checking that its URL answers. The constructor starts
 * this check without waiting for it, so the image is set some time after construction returns. A
 * non-success response or any exception shows a fixed placeholder image instead.
 */
using System;
using System.Net.Http;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiroLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_Image : Popup
    {
        public Pop_Image(string source)
        {
            InitializeComponent();
            // This has to come after InitializeComponent, because the check writes to I_image.
            CheckUrlResponse(source);
        }

        public async void CheckUrlResponse(string source)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // The whole GET response is downloaded just to read its status code. A source
                    // that cannot be used as a request URI throws here and ends up in the catch.
                    var getUri = await client.GetAsync(source);
                    if (!getUri.IsSuccessStatusCode)
                    {
                        I_image.Source = "http://images.example/ShapeImage/noimage.jpg";
                    }
                    else
                    {
                        I_image.Source = source;
                    }
                }
                catch (Exception)
                {
                    I_image.Source = "http://images.example/ShapeImage/noimage.jpg";
                }
            }
        }
    }
}
