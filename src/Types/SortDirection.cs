namespace GPSSMobileNewGen.Types
{
    /// <summary>
    /// In the order of the search page's picker, whose item text is parsed by name.
    /// </summary>
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
