// Stand-in for DevExpress.Utils (not the maker's code): the boolean values the project sets.
namespace DevExpress.Utils;

public enum DefaultBoolean
{
    True,
    False,
}
