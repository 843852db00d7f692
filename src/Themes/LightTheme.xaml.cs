/*
 * Loads the compiled XAML of a theme in its constructor.
 */
using Xamarin.Forms.Xaml;

namespace GPSSMobileNewGen.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme
    {
        public LightTheme()
        {
            InitializeComponent();
        }
    }
}
