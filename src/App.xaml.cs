/*
 * Sets up the app's shared sidebar and main page, exposes dark-mode and patron-code settings
 * stored in the Application.Properties dictionary, and offers a helper that runs an action on the
 * UI thread as an awaitable task.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GPSSMobileNewGen.Masters;

namespace GPSSMobileNewGen
{
    public partial class App : Application
    {
        public static Page MainSidebar;

        public static string IdDarkModeSetting = "dark_theme_on";
        public bool DarkModeOn
        {
            // Reads false when the setting has never been stored.
            get => Properties.ContainsKey(IdDarkModeSetting) && (bool)Properties[IdDarkModeSetting];
            set => Properties[IdDarkModeSetting] = value;
        }

        public static string IdPatronCodeSetting = "patron_code";

        public string PatronCode
        {
            get
            {
                return Properties.TryGetValue(IdPatronCodeSetting, out var value) ? (string)value : string.Empty;
            }

            set => Properties[IdPatronCodeSetting] = value;
        }

        /// <summary>
        /// The returned task completes only after the action has run on the main thread, and faults
        /// with the action's exception instead of throwing it there.
        /// </summary>
        public static Task DoOnUIThread(Action a)
        {
            var tcs = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    a.Invoke();
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        public App()
        {
            InitializeComponent();

            // Must be assigned before MainPage is built, because MainPage's constructor reads
            // App.MainSidebar as its initial Master.
            MainSidebar = new NavigationPage(new PokemonListSidebar())
            {
                Title = "GPSS Mobile"
            };

            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
