using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.GPSS
{
    public class SearchArgs
    {
        // Fields rather than properties: the search page passes them as out arguments.
        public SortDirection direction = SortDirection.Descending;
        public SortMethod method = SortMethod.Latest;
        public int minGen = 1;
        public int maxGen = 8;
        public string searchQuery = "";
        public bool legalOnly = false;
        public bool includeLGPE = true;

        public SearchArgs CloneSearch() => (SearchArgs)MemberwiseClone();
    }
}
