// Stand-in for the pdftron PDF engine (not the maker's code): pdftron.Filters is only imported
// by the project, so this placeholder just makes the namespace exist.
namespace pdftron.Filters
{
    internal static class FiltersPlaceholder { }
}
