/*
 * Edits the pending search settings in PokemonViewModel.NextSearch from a modal page. The
 * constructor snapshots those settings and then fills each control from them, and each handler
 * writes its control's new value straight back into NextSearch. Running starts the search and
 * closes the page, while cancelling restores the snapshot before closing.
 */
using GPSSMobileNewGen.Details;
using GPSSMobileNewGen.Models;
using GPSSMobileNewGen.GPSS;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.RangeSlider.Forms;

namespace GPSSMobileNewGen.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// Copy of NextSearch taken as the page opens, used only to undo edits on cancel.
        /// </summary>
        SearchArgs OldSearch;

        public async void RunSearch(object e, EventArgs a)
        {
            PokemonListPage.Model.BeginSearch();
            await Navigation.PopModalAsync();
        }

        public async void CancelSearch(object e, EventArgs a)
        {
            // Puts the snapshot object itself back in place, discarding every edit the handlers
            // made.
            PokemonViewModel.NextSearch = OldSearch;
            await Navigation.PopModalAsync();
        }

        public SearchPage()
        {
            // Cloned before the controls are filled, so it holds the settings as they stood on
            // entry.
            OldSearch = PokemonViewModel.NextSearch.CloneSearch();

            InitializeComponent();
            // The enum's numeric value is used as the picker index, so the picker's item order
            // must follow the enum's order.
            SortDirectionPicker.picker.SelectedIndex = (int)PokemonViewModel.NextSearch.direction;
            SortMethodPicker.picker.SelectedIndex = (int)PokemonViewModel.NextSearch.method;

            GenerationRange.rangeSlider.LowerValue = PokemonViewModel.NextSearch.minGen;
            GenerationRange.rangeSlider.UpperValue = PokemonViewModel.NextSearch.maxGen;

            SearchQueryEntry.entry.Text = PokemonViewModel.NextSearch.searchQuery;

            OnlyLegalSwitch.switchInside.IsToggled = PokemonViewModel.NextSearch.legalOnly;
            AllowLGPESwitch.switchInside.IsToggled = PokemonViewModel.NextSearch.includeLGPE;
        }

        private void AllowingLGPEToggled(object sender, ToggledEventArgs a)
        {
            PokemonViewModel.NextSearch.includeLGPE = a.Value;
        }

        private void AllowingLegalOnlyToggled(object sender, ToggledEventArgs a)
        {
            PokemonViewModel.NextSearch.legalOnly = a.Value;
        }

        private void SearchQueryChanged(object sender, TextChangedEventArgs a)
        {
            // Trimmed, so surrounding spaces never reach the query.
            PokemonViewModel.NextSearch.searchQuery = a.NewTextValue.Trim();
        }

        private void LowerGenChanged(object sender, EventArgs a)
        {
            RangeSlider rangeSlider = sender as RangeSlider;
            // The cast truncates, so a slider value of 3.7 stores generation 3.
            PokemonViewModel.NextSearch.minGen = (int)rangeSlider.LowerValue;
        }

        private void UpperGenChanged(object sender, EventArgs a)
        {
            RangeSlider rangeSlider = sender as RangeSlider;
            PokemonViewModel.NextSearch.maxGen = (int)rangeSlider.UpperValue;
        }

        private void SortDirectionChanged(object sender, EventArgs a)
        {
            // Matches the selected item's text to an enum name, and if no name matches, TryParse
            // sets direction to the enum's zero value.
            Enum.TryParse((sender as Picker).SelectedItem as string, out PokemonViewModel.NextSearch.direction);
        }

        private void SortMethodChanged(object sender, EventArgs a)
        {
            Enum.TryParse((sender as Picker).SelectedItem as string, out PokemonViewModel.NextSearch.method);
        }
    }
}
