/*
 * Loads the compiled XAML markup for the dark theme.
 */
using Xamarin.Forms.Xaml;

namespace GPSSMobileNewGen.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkTheme
    {
        public DarkTheme()
        {
            InitializeComponent();
        }
    }
}
