/*
 * Reads and writes annotation rows for media items, creating a short-lived database context in
 * each method. Each media item is first mapped to a pair of origin type code and origin id.
 * GetKeyValueByMedia keys content annotations, while GetSideNoteKeyValueByMedia keys side and
 * faction notes and may consult the process and media providers to do so. Queries then split rows
 * on their "type" parameter: a set type other than "side" marks a content annotation, and a
 * missing, null or "side" type marks a note. The current user and faction ids are read from user
 * settings on every access.
 */
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.Providers;

public class AnnotationProvider : IAnnotationProvider
{
    
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly ILogger logger;
    private readonly IUserSettingsProvider userSettings;
    private readonly IVorgangProvider vorgangProvider;
    private readonly IMediaProvider mediaProvider;

    /// <summary>
    /// Resolves all collaborators from the service provider at construction. GetRequiredService
    /// throws if any of them is not registered.
    /// </summary>
    public AnnotationProvider(System.IServiceProvider services)
    {
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        logger = services.GetRequiredService<ILogger>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        vorgangProvider = services.GetRequiredService<IVorgangProvider>();
        mediaProvider = services.GetRequiredService<IMediaProvider>();
    }

    /// <summary>
    /// Both ids fall back to 0 when the setting is absent. They are re-read on each use, so a
    /// settings change applies to the next query.
    /// </summary>
    private int idUser => userSettings.ReadInt("userid", 0);
    private int idFraktion => userSettings.ReadInt("idfraktion", 0);

    /// <summary>
    /// Returns only content annotations: visible rows for the media's content key whose "type"
    /// parameter is present, non-null and not "side". The type test runs in memory after
    /// AsEnumerable, because it reads the Parameters dictionary.
    /// </summary>
    public List<Annotation> GetAnnotations(Media media)
    {
        var idPair = GetKeyValueByMedia(media);
        using var db = dbFactory.CreateDbContext();

        return db.Annotations
            .Where(a => a.Anzeigen && a.Idherkunft == idPair.Value && a.Typherkunft == idPair.Key)
            .AsNoTracking()
            .AsEnumerable()
            .Where(a => a.Parameters.TryGetValue("type", out var v) && v != null && v != "side")
            .ToList();
    }

    /// <summary>
    /// Zeigt die FactionAnnotation einer Datei an
    /// </summary>
    public Annotation? GetFactionAnnotation(Media media)
    {
        var keyPair = GetSideNoteKeyValueByMedia(media);
        return GetFactionAnnotation(keyPair.Key, keyPair.Value);
    }

    /// <summary>
    /// Zeigt die FactionAnnotation einer Datei an
    /// </summary>
    public Annotation? GetFactionAnnotation(int typHerkunft, int idherkunft)
    {
        using var db = dbFactory.CreateDbContext();
        // Narrows to visible notes that the current user created for the current faction. Ordering
        // ascending by creation time lets LastOrDefault below return the most recently created
        // match.
        var sideNotes = db.Annotations.AsNoTracking()
                    .Where(a => a.Anzeigen && a.Typherkunft == typHerkunft && a.Idherkunft == idherkunft && a.Idfraktion == idFraktion && a.Erstelltvonid == idUser)
                    .OrderBy(a => a.Erstelltam).AsEnumerable()
                    .Where(a => !a.Parameters.TryGetValue("type", out var value) || value == null || value == "side");
        // A warning is logged when several match, but the newest is still returned, so duplicates
        // never cause a failure.
        if (sideNotes.Count() > 1)
        {
            logger.Warning($"Es wurde mehr als eine FactionAnnotation zur IdHerkunft {idherkunft} und TypHerkunft {typHerkunft} gefunden");
        }
        return sideNotes.LastOrDefault();
    }

    /// <summary>
    /// Zeigt alle vorhandenen Annotations einer Datei an (auch inoffizielle einzelner Stadträt)
    /// </summary>
    public List<AnnotationKoerperschaft> GetFactionAnnotations(int typherkunft, int idherkunft)
    {
        // Unlike GetFactionAnnotation, this is not limited to the current user. It returns one
        // note per author within the current faction.
        using var db = dbFactory.CreateDbContext();

        // Ordering is descending by last change, so g.First() in each group picks the newest edited
        // note per author.
        var factionAnnotations = db.Annotations
            .Where(a => a.Anzeigen && a.Idfraktion == idFraktion && a.Typherkunft == typherkunft && a.Idherkunft == idherkunft)
            .OrderByDescending(a => a.Geaendertam ?? a.Erstelltam)
            .Join(db.Koerperschaften,
                a => a.Erstelltvonid,
                k => k.Id,
                (a, k) => new AnnotationKoerperschaft(a, k)
            )
            .AsEnumerable()
            .GroupBy(ak => new { ak.Annotation.Typherkunft, ak.Annotation.Idherkunft, ak.Annotation.Erstelltvonid })
            .Select(g => g.First())
            .Where(ak => !ak.Annotation.Parameters.TryGetValue("type", out var value) || value == null || value == "side");

        return factionAnnotations.ToList();
    }

    /// <summary>
    /// Zeigt alle vorhandenen Annotations einer Datei an (auch inoffizielle einzelner Stadträt)
    /// </summary>
    public List<AnnotationKoerperschaft> GetFactionAnnotations(Media media)
    {
        var keyPair = GetSideNoteKeyValueByMedia(media);
        return GetFactionAnnotations(keyPair.Key, keyPair.Value);
    }

    /// <summary>
    /// zeigt alle offenen Annotations zum Vorgang an 
    /// idfraktion ist also 0 oder null
    /// </summary>
    public Annotation? GetSideAnnotation(Media media)
    {
        var keyPair = GetSideNoteKeyValueByMedia(media);
        return GetSideAnnotation(keyPair.Key, keyPair.Value);
    }

    /// <summary>
    /// zeigt alle offenen Annotations zum Vorgang an 
    /// idfraktion ist also 0 oder null
    /// </summary>
    public Annotation? GetSideAnnotation(int typHerkunft, int idherkunft)
    {
        using var db = dbFactory.CreateDbContext();
        // Matches notes with no faction, meaning a null or non-positive Idfraktion, regardless of
        // author. The newest created one is chosen as in GetFactionAnnotation.
        var sideNotes = db.Annotations.AsNoTracking()
                    .Where(a => a.Anzeigen && a.Typherkunft == typHerkunft && a.Idherkunft == idherkunft && (a.Idfraktion <= 0 || a.Idfraktion == null))
                    .OrderBy(a => a.Erstelltam).AsEnumerable()
                    .Where(a => !a.Parameters.TryGetValue("type", out var value) || value == null || value == "side");
        if (sideNotes.Count() > 1)
        {
            logger.Warning($"Es wurde mehr als eine SideAnnotation zur IdHerkunft {idherkunft} und TypHerkunft {typHerkunft} gefunden");
        }
        return sideNotes.LastOrDefault();
    }

    /// <summary>
    /// Single throws when no row, or more than one row, has this id.
    /// </summary>
    public Annotation GetAnnotation(string guid)
    {
        using var db = dbFactory.CreateDbContext();
        return db.Annotations.AsNoTracking().Single(a => a.Idrich == guid);
    }


    /// <summary>
    /// Returns true as soon as any visible or hidden content annotation exists for any of the given
    /// media. An empty input returns false without a query.
    /// </summary>
    public bool MediasHaveAnnotations(IEnumerable<Media> medias)
    {
        if (!medias.Any())
            return false;

        // Documents of kind "T" are keyed by Idherkunft rather than Id, matching the 505 branch of
        // GetKeyValueByMedia. Media with a non-positive Id are skipped.
        var dIds = medias.Where(m => m.Typ == "D" && m.Doktyp != "T" && m.Id > 0).Select(m => m.Id).ToArray();
        var tIds = medias.Where(m => m.Typ == "D" && m.Doktyp == "T" && m.Id > 0).Select(m => m.Idherkunft).ToArray();
        var aIds = medias.Where(m => m.Typ == "A" && m.Id > 0).Select(m => m.Id).ToArray();

        // Codes are collected for the whole set, and any D id is then tested against any collected
        // code. For example, a "B" document with Id 5 and an "E" document with Id 9 yield codes
        // {600, 700} and ids {5, 9}, so a row (700, 5) also matches. If no document has kind B, E
        // or N, the D branch matches nothing.
        List<int> rels = [];
        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "B")) rels.Add(600);
        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "E")) rels.Add(700);
        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "N")) rels.Add(800);

        var predicate = PredicateBuilder.New<Annotation>();
        // The branches are OR-combined, so a row needs to satisfy only one of them.
        if (dIds.Length != 0) predicate = predicate.Or(a => rels.Contains(a.Typherkunft) && dIds.Contains(a.Idherkunft));
        if (tIds.Length != 0) predicate = predicate.Or(a => a.Typherkunft == 505 && tIds.Contains(a.Idherkunft));
        if (aIds.Length != 0) predicate = predicate.Or(a => a.Typherkunft == 900 && aIds.Contains(a.Idherkunft));

        using var db = dbFactory.CreateDbContext();
        // Hidden rows are not excluded here, unlike in GetAnnotations.
        var result = db.Annotations
                       .Where(predicate)
                       .AsNoTracking()
                       .AsEnumerable()
                       .Any(a => a.Parameters.TryGetValue("type", out var v) && v != null && v != "side");

        return result;
    }



    /// <summary>
    /// Updates only the note text of an existing row. Single throws if the id is unknown or
    /// duplicated.
    /// </summary>
    public void SaveAnnotation(string idRich, string note)
    {
        using var db = dbFactory.CreateDbContext();
        var result = db.Annotations.Single(a => a.Idrich == idRich);
        result.Notiz = note;
        db.SaveChanges();
    }

    /// <summary>
    /// Update attaches the given instance and marks it modified, so all of its mapped columns are
    /// written back, not just changed ones.
    /// </summary>
    public void SaveAnnotation(QUANOLIO_RICH.Models.dao.Annotation annotation)
    {
        using var db = dbFactory.CreateDbContext();
        db.Annotations.Update(annotation);
        db.SaveChanges();
    }

    /// <summary>
    /// Loads the row first so it can be removed. An unknown id throws from Single.
    /// </summary>
    public void DeleteAnnotation(string idRich)
    {
        using var db = dbFactory.CreateDbContext();
        var result = db.Annotations.Single(a => a.Idrich == idRich);
        db.Annotations.Remove(result);
        db.SaveChanges();
    }

    /// <summary>
    /// The note is keyed with the values passed in and authored by the current user.
    /// </summary>
    public Annotation CreateAnnotation(int typHerkunft, int idherkunft, string note, bool isShared)
    {
        var newRecord = Annotation.Create(typHerkunft, idherkunft, idUser);
        newRecord.Notiz = note;
        // Only shared notes receive the current faction id, which is the value
        // GetFactionAnnotation(s) filter on.
        if (isShared) newRecord.Idfraktion = idFraktion;

        using var db = dbFactory.CreateDbContext();
        db.Annotations.Add(newRecord);
        db.SaveChanges();
        return newRecord;
    }

    /// <summary>
    /// Uses the content key, not the side-note key, and never sets a faction. The given dictionary
    /// becomes the row's Parameters, so its "type" entry decides whether the row counts as a
    /// content annotation.
    /// </summary>
    public Annotation CreateAnnotation(Media media, string note, Dictionary<string, string> parameters)
    {
        var keyPair = GetKeyValueByMedia(media);

        using var db = dbFactory.CreateDbContext();
        var resultRecord = Annotation.Create(keyPair.Key, keyPair.Value, idUser);
        resultRecord.Notiz = note;
        resultRecord.Parameters = parameters;

        db.Annotations.Add(resultRecord);
        db.SaveChanges();
        return resultRecord;
    }

    /// <summary>
    /// Gibt TypHerkunft, Idherkunft von Dokumenten, Vorlagen etc an für FactionAnnotation etc
    /// </summary>
    private KeyValuePair<int, int> GetSideNoteKeyValueByMedia(Media m)
    {
        // Documents of kind E, N or T are resolved here. A D document of any other kind, apart
        // from B, matches no case and ends at the fallback below.
        if (m.Typ == "D" && m.Doktyp != "B")
        {
            switch (m.Doktyp)
            {
                case "E":
                    return new KeyValuePair<int, int>(700, m.Id);
                case "N":
                    return new KeyValuePair<int, int>(800, m.Id);
                case "T":
                    return new KeyValuePair<int, int>(505, m.Idherkunft);
            }
        }
        else if (m is { Typ: "RIM", Doktyp: "AK" })
        {
            // A "RIM"/"AK" media item is tested before the kind-only checks, so it never reaches
            // the X, S or T branches.
            return new KeyValuePair<int, int>(905, m.Id);
        }
        else if (m.Doktyp == "X")
        {
            return new KeyValuePair<int, int>(900, m.Id);
        }
        else if (m.Doktyp == "S")
        {
            return new KeyValuePair<int, int>(100, m.Idherkunft);
        }
        else if (m.Doktyp == "T")
        {
            return new KeyValuePair<int, int>(505, m.Idherkunft);
        }
        else if (m.Doktyp == "B")
        {
            // if file is in Beratung, return TOP TypId and others: else return load document of beschluss and then retry
            if (m.Typ == "A")
            {
                // An attachment of a decision is keyed by its parent decision's agenda item, if
                // that decision has a consultation. Otherwise the decision's own media id is
                // checked next.
                var parent = mediaProvider.GetBeschlussParentFromAnlage(m);
                if (parent != null && vorgangProvider.HasBeratungForBeschluss(parent.MediaId))
                {
                    return new KeyValuePair<int, int>(505, vorgangProvider.GetIdTopForBeschluss(parent.MediaId));
                }
            }
            if (vorgangProvider.HasBeratungForBeschluss(m.MediaId))
            {
                return new KeyValuePair<int, int>(505, vorgangProvider.GetIdTopForBeschluss(m.MediaId));
            }
            // With no consultation found, the decision is keyed by code 200 and its Idherkunft.
            return new KeyValuePair<int, int>(200, m.Idherkunft);
        }

        // Unmatched media fall through to here, are only logged at debug level, and yield the
        // default pair (0, 0).
        logger.Debug("Fehler bei Zuordnung des Media-Objekts. (" + m.Name + ") (" + m.Doktyp
                    + " " + m.Id + ")");
        return new KeyValuePair<int, int>();
    }

    /// <summary>
    /// Gibt TypHerkunft, Idherkunft von Dokumenten, Vorlagen etc an
    /// </summary>
    private static KeyValuePair<int, int> GetKeyValueByMedia(Media m)
    {
        // The order matters: type "A" and "RIM" win over the kind, so an "A" item of kind "T"
        // still gets (900, Id).
        if (m.Typ == "A")
            return new KeyValuePair<int, int>(900, m.Id); // Antrag
        if (m.Typ == "RIM")
            return new KeyValuePair<int, int>(905, m.Id);// Sondertyp für Dateiliste
        if (m.Doktyp == "T")
            return new KeyValuePair<int, int>(505, m.Idherkunft); // Tagesordnungspunkt

        // For example, a media item of type "D", kind "E" and Id 42 gives (700, 42). An unknown
        // kind gives (-1, Id), which matches no stored code.
        return new KeyValuePair<int, int>(ParseDoktyp(m.Doktyp), m.Id);
    }


    /// <summary>
    /// The "T" case is reached only when GetKeyValueByMedia's own "T" check is bypassed, and then
    /// it pairs 505 with Id rather than Idherkunft.
    /// </summary>
    private static int ParseDoktyp(string doktyp)
    {
        switch (doktyp)
        {
            case "B":
                return 600;
            case "E":
                return 700;
            case "N":
                return 800;
            case "T":
                return 505;

            default:
                return -1;
        }
    }

    /// <summary>
    /// Each call repeats the full mapping, so for kind "B" media the provider lookups run again per
    /// call.
    /// </summary>
    public int GetTypHerkunftSide(Media media) => GetSideNoteKeyValueByMedia(media).Key;
    public int GetIdHerkunftSide(Media media) => GetSideNoteKeyValueByMedia(media).Value;
}

/// <summary>
/// Pairs a note with its author's Koerperschaft row and exposes display strings for both.
/// </summary>
public class AnnotationKoerperschaft(Annotation annotation, Koerperschaft koerperschaft)
{
    public Annotation Annotation { get; } = annotation;
    public Koerperschaft Koerperschaft { get; } = koerperschaft;

    /// <summary>
    /// Shows the last change time, or the creation time if the note was never changed. The escaped
    /// h keeps the trailing "Uhr" literal, since h is otherwise the hour specifier.
    /// </summary>
    public string Geaendertam => (Annotation.Geaendertam ?? Annotation.Erstelltam).ToString("dd.MM.yyyy HH:mm U\\hr");
    public string Autor => Koerperschaft.GesamteBezeichnung;
    public string Notiz => Annotation.Notiz;
}
