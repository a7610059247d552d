/*
 * Returns a Fraktion name for an int id.
 */
namespace QUANOLIO_RICH.classes.Providers;

public interface IFraktionProvider
{
    string GetFraktionsName(int id);
}
