// Stand-in for DevExpress.Mvvm.DataAnnotations (not the maker's code): the project imports this
// namespace without using anything from it; this internal type only makes the namespace exist.
namespace DevExpress.Mvvm.DataAnnotations;

internal static class NamespacePlaceholder
{
}
