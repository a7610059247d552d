/*
 * Turns a Beschluss Media into one composed Media.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.DocumentComposer
{
    public interface IBeschlussComposer
    {
        Media ComposeBeschluss(Media beschluss);
    }
}
