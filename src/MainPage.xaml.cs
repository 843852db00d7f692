/*
 * Hosts the master-detail shell: the detail starts as a navigable Pokémon list, and the sidebar
 * can be swapped, restored to the shared App.MainSidebar, closed, or have its swipe gesture
 * toggled.
 */
using System.ComponentModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GPSSMobileNewGen.Masters;
using GPSSMobileNewGen.Details;

namespace GPSSMobileNewGen
{
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            // Records this launch for Xamarin.Essentials version tracking.
            VersionTracking.Track();
            this.Detail = new NavigationPage(new PokemonListPage());
            Master = App.MainSidebar;
        }

        public void SetSidebar(Page sidebar)
        {
            Master = sidebar;
        }

        public void ResetSidebar()
        {
            Master = App.MainSidebar;
        }

        public void HideSidebar()
        {
            IsPresented = false;
        }

        public void LockSidebar()
        {
            IsGestureEnabled = false;
        }

        public void UnlockSidebar()
        {
            IsGestureEnabled = true;
        }
    }
}
