/*
 * Code-behind for a page that lists Pokemon from its XAML view model, which the constructor also
 * stores in a static field. The first appearance starts a search, and later appearances reset the
 * main page's sidebar. Scrolling to either end of the list loads the previous or next page through
 * the model, and a flag blocks new loads until the current one finishes. Selecting an item stores
 * its data, installs a sidebar and pushes a detail page.
 */
using GPSSMobileNewGen.GPSS;
using GPSSMobileNewGen.Masters;
using GPSSMobileNewGen.Models;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace GPSSMobileNewGen.Details
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PokemonListPage : ContentPage
    {
        /// <summary>
        /// Each new page overwrites this static field with its own BindingContext, so the most
        /// recently constructed page's model is the one held here.
        /// </summary>
        public static PokemonViewModel Model;
        /// <summary>
        /// This is cleared before a background page load starts and set again after the load is
        /// awaited, so scroll events during a load start no second load.
        /// </summary>
        private bool CanScroll = true;
        Thickness MyPaddingLandscape = new Thickness() { Top = -5, Bottom = 0, Right = 0, Left = 0 };
        Thickness MyPaddingPortrait = new Thickness(0);

        bool DidFirstSearch = false;

        double iconHeight = 64d;
        Xamarin.Forms.View TitleBarText;

        public double IconHeight
        {
            get => iconHeight;
            set
            {
                iconHeight = value;
                OnPropertyChanged(nameof(IconHeight));
            }
        }

        public PokemonListPage()
        {
            InitializeComponent();
            Model = BindingContext as PokemonViewModel;
            TitleBarText = NavigationPage.GetTitleView(this);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!DidFirstSearch)
            {
                DidFirstSearch = true;
                Model.BeginSearch();
            }
            else
                (Application.Current.MainPage as MainPage).ResetSidebar();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // The icon height grows with the page height but never goes below 64. For example, a
            // height of 2000 gives 80, and any height under 1600 gives 64.
            IconHeight = Math.Max(64, height / 25d);
            if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                Model.PokemonCountPadding = MyPaddingLandscape;
            }
            else
            {
                Model.PokemonCountPadding = MyPaddingPortrait;
            }
            base.OnSizeAllocated(width, height);
        }

        async void PokemonSelectionChanged(object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end of this method raises the event again with
            // an empty selection, and this return stops that from navigating a second time.
            if (e.CurrentSelection.Count == 0) return;
            var cv = sender as CollectionView;

            SinglePokemonModel.Selected = (e.CurrentSelection[0] as Pokemon).Data;
            var main = (Xamarin.Forms.Application.Current.MainPage as MainPage);
            var sidebarPage = new PokemonViewSidebar();
            var masterview = new NavigationPage(sidebarPage) { Title = sidebarPage.Title };
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                main.SetSidebar(masterview);
                await Navigation.PushAsync(new PokemonViewPage());
            });
            // Clearing the selection lets the user select the same item again later.
            cv.SelectedItem = null;
        }

        void ScrolledEvent(object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
        {
            if (CanScroll)
            {
                int first, last;
                first = e.FirstVisibleItemIndex;
                last = e.LastVisibleItemIndex;
                // A negative delta means the user is scrolling up. At the top of the list, an
                // earlier page is loaded unless the range already starts at page 1, in which case
                // pull-to-refresh is enabled instead.
                if (e.VerticalDelta < 0 && first == 0)
                {
                    if (Model.PageRangeBegin != 1)
                    {
                        CanScroll = false;
                        Task.Run(async () =>
                        {
                            await Model.LoadPreviousPage();
                            CanScroll = true;
                        });
                    }
                    else
                        Model.IsRefreshEnabled = true;
                }
                else if (e.VerticalDelta > 0 && last == Model.Pokemons.Count - 1 && Model.PageRangeEnd != API.PagesCount)
                {
                    // This runs when scrolling down reaches the last item and the range has not
                    // yet reached API.PagesCount.
                    CanScroll = false;
                    Task.Run(async () =>
                    {
                        await Model.LoadNextPage();
                        // Once the loaded range ends past MaxPagesShown, refresh is turned off. It
                        // is turned back on only when a scroll up reaches page 1.
                        if (Model.PageRangeEnd > PokemonViewModel.MaxPagesShown)
                            Model.IsRefreshEnabled = false;
                        CanScroll = true;
                    });
                }
            }
        }
    }
}
