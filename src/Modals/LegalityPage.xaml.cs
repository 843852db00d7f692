/*
 * Shows the device IP address in a modal page and lets the user start and stop an
 * AsynchronousSocketListener with launch, pause and quit buttons. The private ServerRunning flag
 * gates every action and also drives the status text. Stopping signals the listener class's static
 * stopThread event and drops the page's listener reference. Quitting stops first, then closes the
 * modal.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using PKHeX.Core;
using PKHeX.Core.AutoMod;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace GPSSMobileNewGen.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalityPage : ContentPage
    {
        #region Public members accessible by the GUI
        /// <summary>
        /// Static, so the address from the most recently constructed page is what every instance's
        /// IPAddressText shows.
        /// </summary>
        public static IPAddress Address;
        public string IPAddressText { get { return $"IP address: {Address}"; } }

        private bool ServerRunning;
        /// <summary>
        /// The setter ignores the value it is given; any assignment only raises a change
        /// notification, so bindings re-read the getter, which follows ServerRunning.
        /// </summary>
        public string ServerInfo { get { return ServerRunning ? "Server on" : "Server off"; } set => OnPropertyChanged("ServerInfo"); }
        #endregion

        #region Constructors
        public LegalityPage(IPAddress addr)
        {
            Address = addr;
            InitializeComponent();
        }

        #endregion

        #region Public members
        public const ushort ServerPort = 49000;
        private AsynchronousSocketListener listener;
        #endregion

        #region Private methods
        public void StopServer()
        {
            if (ServerRunning)
            {
                // stopThread is static, so this signal is shared by every listener rather than
                // tied to this page's instance.
                AsynchronousSocketListener.stopThread.Set();
                listener = null;
                ServerRunning = false;
            }
        }

        private void LaunchButton_Clicked(object sender, EventArgs e)
        {
            if (!ServerRunning)
            {
                listener = new AsynchronousSocketListener();
                ServerRunning = true;
                // ServerRunning is set first, so the notification makes bindings read "Server on".
                ServerInfo = string.Empty;
                LaunchButton.IsEnabled = false;
                PauseButton.IsEnabled = true;
            }
        }

        private void PauseButton_Clicked(object sender, EventArgs e)
        {
            if (ServerRunning)
            {
                StopServer();
                LaunchButton.IsEnabled = true;
                PauseButton.IsEnabled = false;
                ServerInfo = string.Empty;
            }
        }

        private async void QuitButton_Clicked(object sender, EventArgs e)
        {
            // StopServer does nothing when no server is running, so quitting with the server off
            // just closes the page.
            StopServer();
            await Navigation.PopModalAsync();
        }

        #endregion
    }
}
