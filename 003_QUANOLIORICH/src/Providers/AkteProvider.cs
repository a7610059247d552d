/*
 * Reads "AK" documents of type "RIM" from the database and groups them by origin: a Termin (origin
 * type 100), a Tagesordnungspunkt (200) or a Vorgang (505). Each method creates its own
 * short-lived context from the injected factory and disposes it on return. Read queries use
 * AsNoTracking. The list methods join media to Tops and Termine and wrap each match in
 * TerminTopMedia. The per-id methods load one parent with its Akten and return an empty list when
 * that parent is missing. SetSharing is the only method that writes; it edits a media's
 * Koerperschaften links and saves.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers;

public class AkteProvider : IAkteProvider
{
    private readonly IUserSettingsProvider userSettings;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;

    /// <summary>
    /// GetRequiredService throws if either service is not registered, so construction fails early
    /// rather than at the first query.
    /// </summary>
    public AkteProvider(IServiceProvider services)
    {
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();

    }
    public List<TerminTopMedia> GetTerminAkten()
    {
        using var context = dbFactory.CreateDbContext();

        // This is an inner join on Idherkunft = Termin.Id, so media whose Termin row does not
        // exist are dropped. Results use the two-argument constructor and carry no Top.
        var result = context.Medias.Include(m => m.Koerperschaften).Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 100 /* Termin */)
             .Join(context.Termine, m => m.Idherkunft, t => t.Id, (m, t) => new TerminTopMedia(t, m)).AsNoTracking().ToList();

        return result;
    }

    /// <summary>
    /// gibt akten zu einem termin zurück
    /// </summary>
    public List<Media> GetTerminAkten(int idTermin)
    {
        using var context = dbFactory.CreateDbContext();

        var result = context.Termine.Include(t => t.Akten).ThenInclude(m => m.Koerperschaften).AsNoTracking().SingleOrDefault(t => t.Id == idTermin);
        return result?.Akten ?? new List<Media>();
    }

    public List<TerminTopMedia> GetTopAkten()
    {
        using var context = dbFactory.CreateDbContext();       

        // The origin id is matched against Top.Idsitzung, and that Top's Idtermin is then matched
        // to a Termin. A media appears once per matching Top.
        return context.Medias.Include(m => m.Koerperschaften).Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 200 /* Tagesordnungspunkt */)
             .Join(context.Tops, m => m.Idherkunft, to => to.Idsitzung, (m, to) => new { Top = to, Media = m })
             .Join(context.Termine, a => a.Top.Idtermin, t => t.Id, (a, t) => new TerminTopMedia(t, a.Top, a.Media)).AsNoTracking().ToList();
    }

    public List<Media> GetTopAkten(int idSitzung)
    {
        using var context = dbFactory.CreateDbContext();

        // SingleOrDefault throws if several Tops share idSitzung. A missing Top yields an empty
        // list.
        var result = context.Tops.Include(t => t.Akten).ThenInclude(m => m.Koerperschaften).AsNoTracking().SingleOrDefault(t => t.Idsitzung == idSitzung);
        return result?.Akten ?? new List<Media>();
    }

    public List<TerminTopMedia> GetVorgangAkten()
    {
        using var context = dbFactory.CreateDbContext();
               

        // Same shape as GetTopAkten, but the origin id is matched against Top.Idtop instead of
        // Idsitzung.
        return context.Medias.Include(m => m.Koerperschaften).Where(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.TypHerkunft == 505 /* Vorgang */)
             .Join(context.Tops, m => m.Idherkunft, to => to.Idtop, (m, to) => new { Top = to, Media = m })
             .Join(context.Termine, a => a.Top.Idtermin, t => t.Id, (a, t) => new TerminTopMedia(t, a.Top, a.Media)).AsNoTracking().ToList();
    }

    public List<Media> GetVorgangAkten(int idtop)
    {
        using var context = dbFactory.CreateDbContext();

        var result = context.Vorgaenge.Include(v => v.Akten).ThenInclude(m => m.Koerperschaften).AsNoTracking().SingleOrDefault(v => v.Idtop == idtop);
        return result?.Akten??new List<Media>();
    }

    public int GetTopAktenCount(int idSitzung)
    {
        using var context = dbFactory.CreateDbContext();

        // Media flagged Papierkorb are not counted, while GetTopAkten(idSitzung) does not filter
        // them. So the count can be lower than that list's length. A missing Top gives 0.
        return context.Tops.Include(t => t.Akten).AsNoTracking().SingleOrDefault(t => t.Idsitzung == idSitzung)?.Akten.Count(m=> !m.Papierkorb) ?? 0;
    }

    public int GetVorgangAktenCount(int idtop)
    {
        using var context = dbFactory.CreateDbContext();

        var result = context.Vorgaenge.Include(v => v.Akten).AsNoTracking().SingleOrDefault(v => v.Idtop == idtop);
        return result?.Akten.Count(m => !m.Papierkorb)??0;
    }

    /// <summary>
    /// gibt zurück ob der aktuelle nutzer akten in eigener regie hat
    /// </summary>
    public bool HasOwnAkten()
    {
        using var context = dbFactory.CreateDbContext();
        // 0 is passed as the fallback when the "userid" setting is read. Media are not filtered by
        // origin or Papierkorb here.
        int userId = userSettings.ReadInt("userid", 0);
        return context.Medias.Any(m => m.Typ == "RIM" && m.Doktyp == "AK" && m.IdBesitzer == userId);
    }

    /// <summary>
    /// gibt eine akte für körperschaften frei oder entfernt die freigabe
    /// </summary>
    public void SetSharing(int mediaId ,List<int> idkoerperschaften,bool delete)
    {
        using var context = dbFactory.CreateDbContext();
        // Single throws if no media has mediaId. The context tracks the media, so link changes are
        // saved by SaveChanges.
        Media akteMedia = context.Medias.Include(m => m.Koerperschaften).Single(m => m.MediaId == mediaId);
        if (delete)
        {
            // Ids in the list that are not currently linked are ignored.
            akteMedia.Koerperschaften.RemoveAll(k => idkoerperschaften.Contains(k.Id));
        }
        else
        {
            // Requested Koerperschaften are loaded, then already linked ones are skipped in
            // memory, so no duplicates arise. For example, if {1,2} are linked and {2,3} is
            // requested, only 3 is added. Ids with no row are skipped.
            foreach (Koerperschaft e in context.Koerperschaften.Where(k => idkoerperschaften.Contains(k.Id)).AsEnumerable().Where(k => !akteMedia.Koerperschaften.Select(e => e.Id).Contains(k.Id)))
            {
                akteMedia.Koerperschaften.Add(e);
            }

        }
        context.SaveChanges();
    }
}
/// <summary>
/// Top stays null when the two-argument constructor is used, as for Termin results.
/// </summary>
public class TerminTopMedia(Termin termin, Media media)
{
    public TerminTopMedia(Termin termin, Top top, Media media) : this(termin, media)
    {
        Top = top;
    }

    public Termin Termin { get; } = termin;
    public Media Media { get; } = media;
    public Top? Top { get; }
}
