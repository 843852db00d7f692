using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PKHeX.Core;
using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PokemonViewPage : ContentPage
    {
    }
}
