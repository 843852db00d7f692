using QRCoder;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GPSSMobileNewGen.Modals
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QRCodePage : ContentPage
	{
		ImageSource QRsrc;
		public ImageSource QRImageData { 
			get { 
				return QRsrc; 
			} 
			set { 
				QRsrc = value; 
				// Raises the change so the XAML binding, whose context is this page, picks up the
				// image.
				OnPropertyChanged(nameof(QRImageData)); 
			} 
		}

		public QRCodePage(string data)
		{
			InitializeComponent();

			// Generate QR code
			QRCodeGenerator qrGenerator = new QRCodeGenerator();
			QRCodeData qrCodeData = qrGenerator.CreateQrCode(data, QRCodeGenerator.ECCLevel.L);
			PngByteQRCode qrCode = new PngByteQRCode(qrCodeData);
			// Each QR module is drawn 10 pixels wide.
			byte[] PngByteArr = qrCode.GetGraphic(10);

			// The factory returns a new stream over the PNG bytes each call, so the image can be
			// loaded again.
			QRImageData = ImageSource.FromStream(() => { return new MemoryStream(PngByteArr); });
		}
    }
}
