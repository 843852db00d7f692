using Newtonsoft.Json.Linq;

namespace GPSSMobileNewGen.Models
{
    /// <summary>
    /// What the view page shows of the selected pokemon.
    /// </summary>
    public class SinglePokemonModel
    {
        /// <summary>
        /// The search record of the pokemon chosen in the list.
        /// </summary>
        public static JObject Selected;

        readonly JObject record = Selected;

        public string Nickname => (string)record["pokemon"]["nickname"];
        public string Species => $"Species: {record["pokemon"]["species"]}";
        public string Level => $"Level: {record["pokemon"]["level"]}";
        public string Trainer => $"OT: {record["pokemon"]["ot"]}";
        public string Generation => $"Generation: {record["generation"]}";
        public string Legality => (bool)record["legal"] ? "Legal" : "Not legal";
        public string Code => $"Download code: {record["code"]}";
        public string Downloads => $"Downloads: {record["download_count"]}";
    }
}
