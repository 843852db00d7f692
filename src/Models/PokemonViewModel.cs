using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

using Newtonsoft.Json.Linq;
using Xamarin.Forms;

using GPSSMobileNewGen.GPSS;

namespace GPSSMobileNewGen.Models
{
    /// <summary>
    /// The list page's model: a window of at most three pages of the current search.
    /// </summary>
    public class PokemonViewModel : INotifyPropertyChanged
    {
        public const int MaxPagesShown = 3;

        /// <summary>
        /// The settings of the next search; the search page edits them.
        /// </summary>
        public static SearchArgs NextSearch = new SearchArgs();

        SearchArgs currentSearch;

        /// <summary>
        /// How many items each page of the window holds, page PageRangeBegin first.
        /// </summary>
        readonly List<int> pageSizes = new List<int>();

        public ObservableCollection<Pokemon> Pokemons { get; } = new ObservableCollection<Pokemon>();

        public ICommand RefreshCommand { get; }

        public int PageRangeBegin { get; private set; }
        public int PageRangeEnd { get; private set; }

        string pokemonCount = string.Empty;
        public string PokemonCount { get => pokemonCount; set => Set(ref pokemonCount, value); }

        Thickness pokemonCountPadding;
        public Thickness PokemonCountPadding { get => pokemonCountPadding; set => Set(ref pokemonCountPadding, value); }

        bool isRefreshing;
        public bool IsRefreshing { get => isRefreshing; set => Set(ref isRefreshing, value); }

        bool isRefreshEnabled = true;
        public bool IsRefreshEnabled { get => isRefreshEnabled; set => Set(ref isRefreshEnabled, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        public PokemonViewModel()
        {
            RefreshCommand = new Command(BeginSearch);
        }

        /// <summary>
        /// Loads page 1 of NextSearch in place of the list.
        /// </summary>
        public async void BeginSearch()
        {
            currentSearch = NextSearch.CloneSearch();
            var page = await LoadPage(1);
            await App.DoOnUIThread(() =>
            {
                Pokemons.Clear();
                pageSizes.Clear();
                Add(page, 0);
                PageRangeBegin = PageRangeEnd = 1;
                IsRefreshEnabled = true;
                IsRefreshing = false;
            });
        }

        /// <summary>
        /// Adds page PageRangeEnd + 1; with the window full, page PageRangeBegin leaves it.
        /// </summary>
        public async Task LoadNextPage()
        {
            var page = await LoadPage(PageRangeEnd + 1);
            await App.DoOnUIThread(() =>
            {
                if (pageSizes.Count == MaxPagesShown)
                {
                    for (int i = 0; i < pageSizes[0]; i++)
                        Pokemons.RemoveAt(0);
                    pageSizes.RemoveAt(0);
                    PageRangeBegin++;
                }
                Add(page, pageSizes.Count);
                PageRangeEnd++;
            });
        }

        /// <summary>
        /// Adds page PageRangeBegin - 1; with the window full, page PageRangeEnd leaves it.
        /// </summary>
        public async Task LoadPreviousPage()
        {
            var page = await LoadPage(PageRangeBegin - 1);
            await App.DoOnUIThread(() =>
            {
                if (pageSizes.Count == MaxPagesShown)
                {
                    for (int i = 0; i < pageSizes[MaxPagesShown - 1]; i++)
                        Pokemons.RemoveAt(Pokemons.Count - 1);
                    pageSizes.RemoveAt(MaxPagesShown - 1);
                    PageRangeEnd--;
                }
                Add(page, 0);
                PageRangeBegin--;
            });
        }

        async Task<List<Pokemon>> LoadPage(int number)
        {
            var result = await API.SearchPokemon(currentSearch, number);
            await App.DoOnUIThread(() => PokemonCount = $"{result["total"]} pokemon found");
            return result["pokemon"].Select(record => new Pokemon((JObject)record)).ToList();
        }

        /// <summary>
        /// Inserts a loaded page at the window's position index (0 first).
        /// </summary>
        void Add(List<Pokemon> page, int index)
        {
            var first = pageSizes.Take(index).Sum();
            for (int i = 0; i < page.Count; i++)
                Pokemons.Insert(first + i, page[i]);
            pageSizes.Insert(index, page.Count);
        }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
