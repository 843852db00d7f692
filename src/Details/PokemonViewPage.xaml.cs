/*
 * A Xamarin.Forms page with no logic or state of its own; its constructor only builds the layout
 * defined in its XAML.
 */
using PKHeX.Core;
using PKHeX.Core.AutoMod;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PokemonViewPage : ContentPage
    {
        public PokemonViewPage()
        {
            // Must run before any other constructor code, because the named XAML elements don't
            // exist until it has.
            InitializeComponent();
        }
    }
}
