// Stand-in for DevExpress.Utils (not the maker's code): a three-state boolean.
namespace DevExpress.Utils;

public enum DefaultBoolean
{
    True,
    False,
    Default,
}
