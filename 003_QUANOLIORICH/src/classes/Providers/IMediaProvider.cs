/*
 * Two Media lookups that each return related Media, plus a HasModulAkte flag.
 */
using System.Collections.Generic;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers;

public interface IMediaProvider
{
    List<Media> GetProtokollAnlagenForNS(Media ns);
    List<Media> GetAktenForVorlagen(Media v);

    bool HasModulAkte { get; }
}
