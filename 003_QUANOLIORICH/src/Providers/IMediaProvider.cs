/*
 * Declares Media lookups by media id or by an id and typ pair, a variant for Koerperschaften, and
 * a step from a Beschluss attachment to its parent.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IMediaProvider
    {
        bool HasMedia(int id, string typ);
        Media GetMedia(int mediaId);
        Media GetMedia(int id, string typ);
        Media GetMediaWithKoerperschaften(int mediaId);
        Media GetBeschlussParentFromAnlage(Media beschlussanlage);
    }
}
