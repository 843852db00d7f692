/*
 * Handles the two buttons of the sidebar shown while one pokemon is viewed, both working on the
 * search record in SinglePokemonModel.Selected: one writes the pokemon's bytes to the download
 * folder, and the other rebuilds the pokemon and shows its QR text in a modal page.
 */
using System;
using System.IO;
using Xamarin.Forms;

using GPSSMobileNewGen.Models;
using GPSSMobileNewGen.Services;

namespace GPSSMobileNewGen.Masters
{
    /// <summary>
    /// The sidebar while one pokemon is viewed: download it, or show it as a QR code.
    /// </summary>
    public partial class PokemonViewSidebar : ContentPage
    {
        public PokemonViewSidebar()
        {
            InitializeComponent();
        }

        private void Download(object sender, EventArgs e)
        {
            var pokemon = SinglePokemonModel.Selected;
            var generation = (string)pokemon["generation"];
            // Generation "LGPE" gives ".pb7" and any other gives ".pk" plus the generation, so
            // generation "7" with code 123 is saved as "123.pk7".
            var extension = generation == "LGPE" ? ".pb7" : $".pk{generation}";
            var path = Path.Combine(DependencyService.Get<IDownloadFolder>().GetDownloadFolder(), $"{pokemon["code"]}{extension}");

            File.WriteAllBytes(path, Convert.FromBase64String((string)pokemon["base_64"]));
            DependencyService.Get<IMessage>().LongAlert($"Pokemon saved to {path}");
        }

        private async void ShowQR(object sender, EventArgs e)
        {
            var pokemon = SinglePokemonModel.Selected;
            var generation = (string)pokemon["generation"];
            // The pokemon is rebuilt from its "base_64" bytes for that generation so that its game
            // version can be read for the QR text.
            var pkm = Hex.GetPKMwithGen(generation, Convert.FromBase64String((string)pokemon["base_64"]));
            // The same "gen:version:base64" that Hex.PKMFromQR reads and the QR legality checker
            // writes.
            var output = $"{generation}:{(int)Hex.GetGameVersion(pkm)}:{Convert.ToBase64String(pkm.DecryptedBoxData)}";

            var mainPage = Application.Current.MainPage as MainPage;
            mainPage.HideSidebar();
            await Navigation.PushModalAsync(new Modals.QRCodePage(output));
        }
    }
}
