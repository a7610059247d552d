// Stand-in for DevExpress.Office.Utils (not the maker's code): the project imports this namespace
// without using anything from it; this internal type only makes the namespace exist.
namespace DevExpress.Office.Utils;

internal static class NamespacePlaceholder
{
}
