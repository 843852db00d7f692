using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;
using Xamarin.Forms;

using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.GPSS
{
    /// <summary>
    /// The client of the GPSS web service.
    /// </summary>
    public static class API
    {
        /// <summary>
        /// The address of the GPSS server, ending in '/'; the host sets it.
        /// </summary>
        public static string BaseAddress;

        public const int PageSize = 10;

        /// <summary>
        /// The number of pages of the last search.
        /// </summary>
        public static int PagesCount;

        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Returns the answer of the server: page, pages, total and the pokemon records.
        /// </summary>
        public static async Task<JObject> SearchPokemon(SearchArgs search, int page)
        {
            var generations = Enumerable.Range(search.minGen, search.maxGen - search.minGen + 1).Select(g => g.ToString()).ToList();
            if (search.includeLGPE)
                generations.Add("LGPE");

            var body = new JObject
            {
                ["generations"] = new JArray(generations),
                ["legal_only"] = search.legalOnly,
                ["sort_field"] = search.method == SortMethod.Popular ? "popularity" : search.method == SortMethod.Legal ? "legality" : "latest",
                ["sort_direction"] = search.direction == SortDirection.Descending,
                ["query"] = search.searchQuery
            };

            var response = await client.PostAsync($"{BaseAddress}gpss/search/pokemon?page={page}&amount={PageSize}",
                new StringContent(body.ToString(), Encoding.UTF8, "application/json"));
            var result = JObject.Parse(await response.Content.ReadAsStringAsync());
            PagesCount = (int)result["pages"];
            return result;
        }

        /// <summary>
        /// Item2 is the server's answer: approved and code when Item1 is true, error when it is
        /// false.
        /// </summary>
        public static async Task<Tuple<bool, dynamic>> UploadPokemon(byte[] data, string generation)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, $"{BaseAddress}gpss/upload/pokemon")
                {
                    Content = new ByteArrayContent(data)
                };
                request.Headers.Add("generation", generation);
                request.Headers.Add("patreon", (Application.Current as App).PatronCode);

                var response = await client.SendAsync(request);
                dynamic answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                return new Tuple<bool, dynamic>(response.IsSuccessStatusCode, answer);
            }
            catch (Exception e)
            {
                return new Tuple<bool, dynamic>(false, new JObject { ["error"] = e.Message });
            }
        }
    }
}
