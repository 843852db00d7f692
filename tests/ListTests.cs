using System.Linq;

using Xunit;

using static GPSSMobileNewGen.Tests.PhoneRun;

namespace GPSSMobileNewGen.Tests
{
    public class ListTests
    {
        [Fact]
        public void StartShowsTheFirstPageAndTheSidebarOpens()
        {
            var screens = Run("menu");

            // The start screen shows one page of 10 rows out of the 45 found; the sidebar only
            // appears after the "menu" command, in screens[1].
            Assert.Contains("GPSS Mobile | 45 pokemon found", screens[0]);
            var items = Items(screens[0]);
            Assert.Equal(10, items.Length);
            Assert.Equal("Togepi | Togepi | OT: Hilda | Level 7", items[0]);
            Assert.Contains("Charmander ★ | Charmander | OT: Brock | Level 15", items);
            Assert.Contains("Search settings", screens[1]);
            Assert.Contains("Enable dark theme [off]", screens[1]);
        }

        [Fact]
        public void PagingKeepsAWindowOfThreePages()
        {
            // Seven commands give screens 1 to 7: three pages loaded one by one, a refresh that
            // does nothing away from the top, two scrolls back up, and a refresh at the top.
            var screens = Run("scroll down", "scroll down", "scroll down", "refresh", "scroll up", "scroll up", "refresh");

            // After one scroll down two pages show, 20 rows, and after two scrolls three pages, 30
            // rows.
            Assert.Equal(20, Items(screens[1]).Length);
            Assert.Equal(30, Items(screens[2]).Length);
            // Page 4 in, page 1 out, and pull-to-refresh off.
            var pages2To4 = Items(screens[3]);
            Assert.Equal(30, pages2To4.Length);
            Assert.DoesNotContain(Items(screens[0])[0], pages2To4);
            Assert.Equal(pages2To4, Items(screens[4]));
            // Page 1 back at the top, page 4 out.
            Assert.Equal(Items(screens[2]), Items(screens[5]));
            // At the top of page 1 refresh is on again and runs the search anew.
            Assert.Equal(Items(screens[0]), Items(screens[7]));
        }

        [Fact]
        public void SearchSettingsFilterAndSortAndCancelKeepsThem()
        {
            var screens = Run("menu", "tap Search settings",
                "set Sort direction Ascending", "set Sort method Popular", "set Allowed generations 1 2",
                "set Allow LGPE off", "set Only show legal on", "set Search query ee", "tap Run search",
                "menu", "tap Search settings", "set Search query zzz", "tap Cancel search",
                "menu", "tap Search settings", "set Search query zzz", "tap Run search");

            // screens[2] is the settings page just after it opens, before the first set command,
            // so it still shows the default direction, Descending.
            Assert.Contains("Sort direction [Descending]", screens[2].Replace("Ascending/", ""));
            // screens[9] follows the ninth command, "tap Run search", so every setting before it
            // is applied at once.
            Assert.Equal(new[] { "Fluff | Eevee | OT: Dawn | Level 29", "Mareep | Mareep | OT: Red | Level 49" }, Items(screens[9]));
            Assert.Contains("2 pokemon found", screens[9]);
            // Commands 10 to 13 change the query and then cancel, so the list of screens[13] is
            // still that of screens[9].
            Assert.Equal(Items(screens[9]), Items(screens[13]));
            Assert.Contains("Search query: [ee]", screens[15]);
            // screens[17] follows the second "tap Run search", now with the query zzz, which
            // nothing matches.
            Assert.Contains("Your search yielded no result", screens[17]);
            Assert.Empty(Items(screens[17]));
        }

        [Fact]
        public void ResetSearchGoesBackToTheDefaults()
        {
            var screens = Run("menu", "tap Search settings", "set Search query mareep", "tap Run search",
                "menu", "tap Reset search", "menu", "tap Search settings");

            Assert.Contains("1 pokemon found", screens[4]);
            Assert.Contains("45 pokemon found", screens[6]);
            // A new phone's start screen, from a separate Run, is the reference for the default
            // search.
            Assert.Equal(Items(Run()[0]), Items(screens[6]));
            Assert.Contains("Search query: []", screens[8]);
            Assert.Contains("Allowed generations [1-8]", screens[8]);
            Assert.Contains("Allow LGPE [on]", screens[8]);
        }
    }
}
