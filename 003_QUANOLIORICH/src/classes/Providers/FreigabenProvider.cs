/*
 * Builds the sharing list for an Akte: first the groups and Koerperschaften it is not yet shared
 * with, then the ones it already is. The RIM media with the Akte's id is loaded with its linked
 * Koerperschaften and their rights. Groups and candidate Koerperschaften are then compared against
 * those links, and the loaded media finally replaces akteItem.Akte. All queries are no-tracking
 * and run in one context that is disposed before the list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.classes.Providers;
public class FreigabenProvider : IFreigabenProvider
{
    public List<SharingContainer> GetSharingContainers(AkteItemViewModel akteItem)
    {
        var items = new List<SharingContainer>();
        using (var db = LibData.classes.Providers.RichDbContextProvider.CreateContext())
        {
            Media media = db.Medias.Include(m => m.MediaKoerperschaften)
                                    .ThenInclude(mk => mk.Koerperschaft)
                                    .ThenInclude(k => k.Rights)
                                    .AsNoTracking()
                                    .SingleOrDefault(m => m.Id == akteItem.Akte.Id && m.Typ == "RIM");

            foreach (Gruppe gruppe in db.Gruppen.Include(g => g.GruppeKoerperschaften)
                                                .ThenInclude(gk => gk.Koerperschaft)
                                                .AsNoTracking()
                                                .OrderBy(g => g.Name))
            {
                // Only groups with IdFraktion -1 that have members count. Such a group is offered
                // as unshared when at least one member is not yet linked to the media, so a fully
                // shared group is left out.
                if (gruppe.IdFraktion == -1 && gruppe.GruppeKoerperschaften.Count > 0)
                {
                    var inShared = true;
                    foreach (GruppeKoerperschaft gk in gruppe.GruppeKoerperschaften)
                    {
                        if (!media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).Contains(gk.KoerperschaftId))
                        {
                            inShared = false;
                            break;
                        }
                    }
                    if (!inShared)
                    {
                        items.Add(new SharingContainer { Gruppe = gruppe, Shared = false});
                    }
                }
            }

            // Takes active Koerperschaften other than SC.ID that are not linked to the media,
            // sorted by type and then Nachname in the database. The AK00 right check runs in
            // memory after AsEnumerable and keeps that order.
            items.AddRange(db.Koerperschaften.Include(k => k.Rights)
                                            .Where(k => !media.MediaKoerperschaften.Select(mk => mk.KoerperschaftId).Contains(k.Id) && k.Id != LibData.zendeNo.SC.ID && k.Active)
                                            .OrderBy(k => k.IdTypKoerperschaft)
                                            .ThenBy(k => k.Nachname)
                                            .AsNoTracking()
                                            .AsEnumerable()
                                            .Where(k => k.HasRight("AK00"))
                                            .Select(k => new SharingContainer { Koerperschaft = k, Shared = false }));
            // Koerperschaften already linked come last and are marked Shared.
            items.AddRange(media.MediaKoerperschaften.Select(mk => mk.Koerperschaft)
                                            .OrderBy(k => k.IdTypKoerperschaft)
                                            .ThenBy(k => k.Nachname)
                                            .Select(k => new SharingContainer { Koerperschaft = k, Shared = true }));
            // The caller's view model now holds the media with its sharing links loaded.
            akteItem.Akte = media;
        }
        return items;
    }
}
