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

			MemoryStream qrStream = new MemoryStream(PngByteArr);

			// The factory returns the same stream each call, so a second read starts at the end of
			// the already-read stream; the image is loaded only once here.
			QRImageData = ImageSource.FromStream(() => { return qrStream; });
		}
    }
}
