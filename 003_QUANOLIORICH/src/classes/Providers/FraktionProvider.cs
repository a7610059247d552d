/*
 * Looks up a Fraktion's Bezeichnung by id, using a context provider taken from the dependency
 * container once, at construction.
 */
using LibData.classes.Providers;
using System.Linq;

namespace QUANOLIO_RICH.classes.Providers;
public class FraktionProvider : IFraktionProvider
{
    private readonly ZendeNoDbContextProvider RichDbContextProvider;

    public FraktionProvider(IDependencyContainerRich dependencies)
    {
        RichDbContextProvider = dependencies.RichDbContextProvider;
    }
    public string GetFraktionsName(int id)
    {
        using var db = RichDbContextProvider.CreateContext();
        // An unknown id yields an empty string, and more than one match makes SingleOrDefault
        // throw.
        return db.Fraktionen.SingleOrDefault(f => f.Id == id)?.Bezeichnung ?? string.Empty;
    }
}
