/*
 * Returns a display name for a Vorgang.
 */
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers;

public interface IVorgangProvider
{
    string GetVorgangName(Vorgang vorgang);
}
