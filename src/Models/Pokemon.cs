using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace GPSSMobileNewGen.Models
{
    /// <summary>
    /// One item of the list, made from a search record of the GPSS server.
    /// </summary>
    public class Pokemon
    {
        public JObject Data { get; }

        public Pokemon(JObject data)
        {
            Data = data;
        }

        bool IsShiny => (bool)Data["pokemon"]["is_shiny"];

        public string NameWithSpecial => IsShiny ? $"{Data["pokemon"]["nickname"]} ★" : (string)Data["pokemon"]["nickname"];

        public string Species => (string)Data["pokemon"]["species"];

        public string Trainer => $"OT: {Data["pokemon"]["ot"]}";

        public string Level => $"Level {Data["pokemon"]["level"]}";

        public Color LegalityColor => (bool)Data["legal"] ? Color.LimeGreen : Color.Red;

        /// <summary>
        /// The border of the item's frame, which marks a shiny pokemon.
        /// </summary>
        public Color BackgroundColor => IsShiny ? Color.Gold : Color.Transparent;
    }
}
