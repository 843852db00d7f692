// Stand-in for ZXing.Net.Mobile.Forms' scanner page (the camera is a device): when the page
// appears, it reads from the console one line, the text of the QR code held to the camera.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public ZXingScannerPage()
        {
            Title = "Scanning QR code";
            Content = new Label { Text = "Type the QR code's text (empty: none)" };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            var text = Console.ReadLine();
            // An empty line is a camera that sees no code: nothing is raised.
            if (!string.IsNullOrEmpty(text))
                Task.Run(() =>
                {
                    if (IsScanning)
                        OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
                });
        }
    }
}
