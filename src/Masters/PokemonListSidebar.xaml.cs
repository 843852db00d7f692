/*
 * Handles the sidebar's menu actions: theme switching, opening and resetting search, the local
 * legality server, QR-based legalization, and uploading a pokemon from a picked file or a scanned
 * QR code. Each modal flow follows one pattern on the main page: hide the sidebar, lock it while
 * the modal is shown, and unlock it from the modal's Disappearing handler. Both QR flows parse the
 * scanned text with Hex.PKMFromQR, then pop the scanner and show a page or an alert through
 * App.DoOnUIThread. Uploads go through GPSS.API.UploadPokemon, and its success flag and approved
 * field pick one of three messages.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Plugin.FilePicker;
using PKHeX.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GPSSMobileNewGen.Masters
{
    /// <summary>
    /// This is a sidebar inside the master-detail page that allows you to change, search settings,
    /// upload pkm files, and view the credits
    /// </summary>
    public partial class PokemonListSidebar : ContentPage
    {
        public PokemonListSidebar()
        {
            // The switch can only be set after InitializeComponent has created the XAML controls.
            InitializeComponent();

            var app = Application.Current as App;
            var isDark = app.DarkModeOn;
            // Starts the switch in the dark-mode state stored on App, so the sidebar matches the
            // theme it was last left in.
            DarkModeSwitch.switchInside.IsToggled = isDark;
        }
        
        /// <summary>
        /// Applies a theme by swapping the app-wide merged resource dictionaries.
        /// </summary>
        private void SetTheme(bool isDark)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;

            if (dictionaries != null)
            {
                // Clearing first leaves only the chosen theme merged, so the new theme replaces
                // the old one rather than being stacked on top of it. If the collection is null,
                // the theme is left unchanged.
                dictionaries.Clear();

                if (isDark)
                    dictionaries.Add(new Themes.DarkTheme());
                else
                    dictionaries.Add(new Themes.LightTheme());
            }
        }
        
        private async void OpenSearch(object sender, EventArgs e)
        {
            var mainPage = Application.Current.MainPage as MainPage;
            // The sidebar is hidden and locked while the modal is up, and the Disappearing handler
            // below unlocks it again when the search page closes.
            mainPage.HideSidebar();
            mainPage.LockSidebar();

            var nextPage = new Modals.SearchPage();
            nextPage.Disappearing += (o, a) => mainPage.UnlockSidebar();

            await Navigation.PushModalAsync(nextPage);
        }

        private void ResetSearch(object sender, EventArgs e)
        {
            var mainPage = Application.Current.MainPage as MainPage;
            // Replaces the pending search with default-constructed SearchArgs before BeginSearch,
            // so the list reloads with those defaults instead of the last query.
            Models.PokemonViewModel.NextSearch = new GPSS.SearchArgs();
            Details.PokemonListPage.Model.BeginSearch();
            mainPage.HideSidebar();
        }

        private async void OpenLegalityServer(object sender, EventArgs e)
        {
            // The first IPv4 address of a network interface that is up, loopback aside, is used.
            // If there is none, the legality server can't be offered and the user is asked to join WiFi.
            var localIP = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));

            if (localIP != null)
            {
                // The chosen address is passed to the page.
                var nextPage = new Modals.LegalityPage(localIP);
                var mainPage = Application.Current.MainPage as MainPage;
                nextPage.Appearing += (o2, e2) => { mainPage.LockSidebar(); };
                // Closing the page both unlocks the sidebar and stops the page's server, so the
                // server runs only while the page is shown.
                nextPage.Disappearing += (o2, e2) => { mainPage.UnlockSidebar(); nextPage.StopServer(); };
                mainPage.HideSidebar();
                await Navigation.PushModalAsync(nextPage);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Please connect to a WiFi network first!", "OK");
            }
        }
        /// <summary>
        /// Scans a QR code, tries to auto-legalize the pokemon it holds, and on success shows a new
        /// QR code for the legalized data.
        /// </summary>
        private async void OpenQRLegality(object sender, EventArgs e)
        {
            var mainPage = Application.Current.MainPage as MainPage;
            mainPage.HideSidebar();
            mainPage.LockSidebar();

            var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            scanPage.Disappearing += (o2, e2) =>
            {
                mainPage.UnlockSidebar();
            };

            scanPage.OnScanResult += async (result) => 
            {
                // Stops scanning before any work is done, so one scan result is handled at a time.
                // If the result is null, nothing is shown and the scanner page stays open with
                // scanning stopped.
                scanPage.IsScanning = false;

                if (result != null)
                {
                    // From its use below, Item1 is the parsed pokemon, Item2 is passed as text to
                    // AutoLegality and cast to int for the output, and Item3 leads the output
                    // string. A null return means the text couldn't be parsed.
                    var data = Hex.PKMFromQR(result.Text);

                    if (data != null)
                    {
                        var legality = new Legality();
                        legality.AutoLegality(data.Item1, data.Item2.ToString());

                        // LegalizePokemon runs only when the checks done by AutoLegality allow it.
                        // Otherwise Ran stays as set there and the failure branch is taken.
                        if(legality.OkayToRun) 
                            legality.LegalizePokemon();
                        
                        if (legality.Ran && legality.Successful)
                        {
                            var encrypted = Convert.ToBase64String(legality.GetLegalPK().DecryptedBoxData);
                            // The output is three colon-separated fields. For example, if Item3 is
                            // 7 and Item2 casts to 2, it is "7:2:" followed by the Base64 of the
                            // legal pokemon's DecryptedBoxData.
                            var output = $"{data.Item3}:{(int)data.Item2}:{encrypted}";

                            var nextPage = new Modals.QRCodePage(output);
                            nextPage.Disappearing += (o2, e2) => { mainPage.UnlockSidebar(); };
                            // The scan callback's page changes are run through DoOnUIThread.
                            // Popping the scanner fires its Disappearing handler, which unlocks
                            // the sidebar, so the sidebar is locked again before the QR page is
                            // pushed and unlocked when that page closes.
                            await App.DoOnUIThread(async delegate ()
                            {
                                await Navigation.PopModalAsync();
                                mainPage.LockSidebar();
                                await Navigation.PushModalAsync(nextPage);
                            });
                        }
                        else
                        {
                            await App.DoOnUIThread(async delegate ()
                            {
                                await Navigation.PopModalAsync();
                                // A report of exactly "Legal!" means nothing needed changing,
                                // which gets its own message.
                                if (legality.Report == "Legal!")
                                    await Application.Current.MainPage.DisplayAlert("Error", "Your pokemon is already legal!", "OK");
                                else
                                    await Application.Current.MainPage.DisplayAlert("Error", "Your pokemon couldn't be auto-legalized!", "OK");
                            });
                        }
                    }
                    else
                    {
                        await App.DoOnUIThread(async delegate ()
                        {
                            await Navigation.PopModalAsync();
                            await Application.Current.MainPage.DisplayAlert("Error", "A pokemon couldn't be parsed from that QR code!", "OK");
                        });
                    }

                }
            };

            await Navigation.PushModalAsync(scanPage);
        }

        /// <summary>
        /// File extensions accepted by UploadFile, matched case-insensitively at the end of the
        /// picked file name.
        /// </summary>
        private static string[] pokExts = new string[]
        {
            ".pk1",
            ".pk2",
            ".pk3",
            ".pk4",
            ".pk5",
            ".pk6",
            ".pk7",
            ".pk8",
            ".pb7",
            ".pkx"
        };

        private async void UploadFile(object sender, EventArgs e)
        {
            // PickFile gives null when no file is picked, and then nothing happens.
            var data = await CrossFilePicker.Current.PickFile();
            if (data != null)
            {
                bool validType = false;
                foreach(var t in pokExts)
                {
                    // For example, "mon.PK8" passes this check and "mon.sav" does not.
                    if(data.FileName.EndsWith(t, StringComparison.OrdinalIgnoreCase))
                    {
                        validType = true;
                        break;
                    }
                }

                if(!validType)
                {
                    await DisplayAlert("Error", "File was not a pokemon file", "OK");
                    return;
                }

                // Even with a known extension, the bytes may not parse into a pokemon, so a null
                // result is rejected with the same message.
                var pk = PKMConverter.GetPKMfromBytes(data.DataArray, 7);
                if (pk == null)
                {
                    await DisplayAlert("Error", "File was not a pokemon file", "OK");
                    return;
                }

                // The generation is worked out from the parsed pokemon and sent with its decrypted
                // box data.
                var uploadResult = await GPSS.API.UploadPokemon(pk.DecryptedBoxData, Hex.GetGenOfPKM(pk));

                await App.DoOnUIThread(async delegate {
                    // Item1 is the success flag. On success, Item2's approved field picks between
                    // the uploaded and pending-approval messages, and both show the returned code.
                    // On failure, Item2's error text is shown.
                    if (uploadResult.Item1)
                    {
                        if ((bool)uploadResult.Item2.approved)
                            await Application.Current.MainPage.DisplayAlert("Successs", $"Your pokemon was uploaded successfully!\nCode: {uploadResult.Item2.code}", "OK");
                        else
                            await Application.Current.MainPage.DisplayAlert("Successs", $"Your pokemon was uploaded but is pending approval!\nCode: {uploadResult.Item2.code}", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", $"Your pokemon couldn't be uploaded.\nError details: {uploadResult.Item2.error}", "OK");
                    }
                });
            }
       
        }

        /// <summary>
        /// Uploads the pokemon held in a scanned QR code, using the same scanner, sidebar locking
        /// and result handling as OpenQRLegality.
        /// </summary>
        private async void UploadQR(object sender, EventArgs e)
        {
            var mainPage = Application.Current.MainPage as MainPage;
            mainPage.HideSidebar();
            mainPage.LockSidebar();

            var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage();
            scanPage.Disappearing += (o2, e2) =>
            {
                mainPage.UnlockSidebar();
            };

            scanPage.OnScanResult += async (result) =>
            {
                scanPage.IsScanning = false;

                if (result != null)
                {
                    var data = Hex.PKMFromQR(result.Text);

                    if (data != null)
                    {
                        // Item3 from the QR parse is passed in the same position where UploadFile
                        // passes the generation from Hex.GetGenOfPKM.
                        var uploadResult = await GPSS.API.UploadPokemon(data.Item1.DecryptedBoxData, data.Item3);

                        await App.DoOnUIThread(async delegate
                        {
                            // The scanner is popped before any alert, which also unlocks the
                            // sidebar through its Disappearing handler.
                            await Navigation.PopModalAsync();
                            if (uploadResult.Item1)
                            {
                                if ((bool)uploadResult.Item2.approved)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Successs", $"Your pokemon was uploaded successfully!\nCode: {uploadResult.Item2.code}", "OK");
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Successs", $"Your pokemon was uploaded but is pending approval!\nCode: {uploadResult.Item2.code}", "OK");
                                }
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Error", $"Your pokemon couldn't be uploaded.\nError details: {uploadResult.Item2.error}", "OK");
                            }
                        });
                    }
                    else
                    {
                        await App.DoOnUIThread(async delegate
                        {
                            await Navigation.PopModalAsync();
                            await Application.Current.MainPage.DisplayAlert("Error", "A pokemon couldn't be parsed from that QR code!", "OK");
                        });
                    }

                }
            };

            await Navigation.PushModalAsync(scanPage);
        }

        private async void JoinDiscord(object sender, EventArgs e) => await Launcher.TryOpenAsync("https://discord.gg/example");

        private async void ShowCredits(object sender, EventArgs e) => await DisplayAlert("Credits", "GarmeRio Team\nhttps://garmerio.example/\nTalviVio\nhttps://talvivio.example/\nSam Doe for the PKSM logo remake\nSolsaTec for the original PKSM Logo design", "OK");

        /// <summary>
        /// Lets the user view and change the stored patron code, starting from the current value.
        /// </summary>
        private async void SetPatronCode(object sender, EventArgs e)
        {
            var app = Application.Current as App;

            var current = app.PatronCode;

            var patronCode = await DisplayPromptAsync("Set a patron code", "Please type in your patron code if you have one.", "Set", "Cancel", initialValue: current, maxLength: 22, keyboard: Keyboard.Text);

            // A null result means the prompt was cancelled, and the stored code is left unchanged.
            if (patronCode != null)
            {
                // The prompt's maxLength caps input at 22 characters, so only shorter entries
                // reach the error. For example, a 21-character entry is rejected and the old code
                // is kept.
                if (patronCode.Length == 22)
                    app.PatronCode = patronCode;
                else
                    await DisplayAlert("Error", "The patron code should be 22 characters long.", "OK");
            }
        }

        private void ThemeChanged(object sender, ToggledEventArgs e)
        {
            var isDark = e.Value;
            var app = Application.Current as App;
            // The choice is stored on App before the theme is applied, and the constructor reads
            // it back on the next launch.
            app.DarkModeOn = isDark;
            SetTheme(isDark);
        }
    }
}
