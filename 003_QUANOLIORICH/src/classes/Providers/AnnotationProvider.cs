/*
 * Reads, writes and deletes annotation rows through a fresh database context created per call,
 * keyed by an origin pair of Typherkunft and Idherkunft that is derived from a Media object. Two
 * private mappings derive that pair: GetKeyValueByMedia for typed annotations, whose Parameter
 * "type" is set and differs from "side", and GetSideNoteKeyValueByMedia for side notes, whose type
 * is missing or "side". Side notes are further split into faction notes, bound to the faction from
 * SCAdapter, and notes with no faction. Read queries use AsNoTracking, while SaveAnnotation and
 * DeleteAnnotation load a tracked row so that SaveChanges writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo.DAO;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace QUANOLIO_RICH.classes.Providers;

public class AnnotationProvider : IAnnotationProvider
{
    /// <summary>
    /// Source of the short-lived contexts; every method disposes its own context through using, so
    /// no entity is shared between calls.
    /// </summary>
    private readonly ZendeNoDbContextProvider RichDbContextProvider;
    private readonly LibData.classes.Adapters.ISCAdapter SCAdapter;
    private readonly LibData.classes.Adapters.ILoggingAdapter LoggingAdapter;

    /// <summary>
    /// All three collaborators are taken once from the container; SCAdapter supplies the faction
    /// and user ids that the faction queries compare against.
    /// </summary>
    public AnnotationProvider(IDependencyContainerRich dependencies)
    {
        RichDbContextProvider = dependencies.RichDbContextProvider;
        SCAdapter = dependencies.SCAdapter;
        LoggingAdapter = dependencies.LoggingAdapter;
    }

    /// <summary>
    /// Die Methode erwartet ein Media-Objekt und gibt die Annotationen zurück, die zugeordnet werden können.
    /// </summary>
    public List<Annotation> GetAnnotations(Media media)
    {
        var idPair = GetKeyValueByMedia(media);
        using var context = RichDbContextProvider.CreateContext();
        // Only the origin match runs in the database; the Parameter type check below happens in
        // memory after AsEnumerable. Unlike the side-note lookups, rows are not filtered on
        // Anzeigen here.
        var parameter = context.Annotations.AsNoTracking().Where(a => a.Idherkunft == idPair.Value && a.Typherkunft == idPair.Key);

        // Remove the SideNote Annotations (where type == side) and Annotations without type.
        var parameters =
            parameter.AsEnumerable().Where(a => a.Parameter.Get("type") != null && a.Parameter.Get("type") != "side");
        return parameters.ToList();
    }

    /// <summary>
    /// Returns null, if no suitable Annotation was found.
    /// </summary>
    public Annotation GetFactionAnnotation(Media media)
    {
        // Side-note keys are used here, so a D document of Doktyp "B" gives the pair (200,
        // Idherkunft), not the (600, Id) that GetAnnotations uses.
        var idPair = GetSideNoteKeyValueByMedia(media);
        return GetFactionAnnotation(idPair.Key, idPair.Value);
    }

    /// <summary>
    /// Returns null if no suitable Annotation was found.
    /// </summary>
    public Annotation GetFactionAnnotation(int typHerkunft, int idherkunft)
    {
        using var context = RichDbContextProvider.CreateContext();
        // A faction annotation must be shown, belong to the current faction and have been created
        // by the current SCAdapter user; rows come ordered by Erstelltam, oldest first.
        var matchingAnnotations = context.Annotations
            .AsNoTracking()
            .Where(a => a.Anzeigen
                        && a.Typherkunft == typHerkunft
                        && a.Idherkunft == idherkunft
                        && a.Idfraktion == SCAdapter.IdFraktion
                        && a.Erstelltvonid == SCAdapter.ID)
            .OrderBy(a => a.Erstelltam)
            .AsEnumerable()
            .Where(a => a.Parameter.Get("type") == null || a.Parameter.Get("type") == "side");

        // More than one match is only logged as a warning, not treated as an error.
        var tmp = matchingAnnotations.Count();
        if (tmp > 1)
        {
            LoggingAdapter.Warn($"Es wurde mehr als eine FactionAnnotation zur IdHerkunft {idherkunft} und TypHerkunft {typHerkunft} gefunden");
        }

        // Because of the ascending Erstelltam order this is the newest match, or null when nothing
        // is left after the type filter.
        return matchingAnnotations.LastOrDefault();
    }

    public List<AnnotationKoerperschaft> GetFactionAnnotations(int typherkunft, int idherkunft)
    {
        using var context = RichDbContextProvider.CreateContext();
        // Unlike GetFactionAnnotation, the creator is not restricted: shown annotations of every
        // author in the current faction are returned, each paired with its Koerperschaft through
        // Erstelltvonid, and rows whose creator has no Koerperschaft drop out of the inner join.
        // Grouping by origin and creator keeps the last element per author, so each author appears
        // at most once; the type filter runs after grouping, so an author whose last annotation is
        // typed is dropped rather than replaced by an older side note.
        var x = context.Annotations.Where(a => a.Anzeigen && a.Idfraktion == SCAdapter.IdFraktion && a.Typherkunft == typherkunft && a.Idherkunft == idherkunft).OrderBy(a => a.Erstelltam).Join(context.Koerperschaften, a => a.Erstelltvonid, k => k.Id, (a, k) => new AnnotationKoerperschaft(a, k)).AsEnumerable().GroupBy(ak => new { ak.Annotation.Typherkunft, ak.Annotation.Idherkunft, ak.Annotation.Erstelltvonid }).Select(g => g.LastOrDefault()).Where(ak => ak.Annotation.Parameter.Get("type") == null || ak.Annotation.Parameter.Get("type") == "side");

        return x.ToList();
    }

    /// <summary>
    /// Returns an empty list if no suitable Faction-Annotation was found.
    /// </summary>
    public List<AnnotationKoerperschaft> GetFactionAnnotations(Media media)
    {
        var idPair = GetSideNoteKeyValueByMedia(media);
        return GetFactionAnnotations(idPair.Key, idPair.Value);
    }

    public Annotation GetSideAnnotation(Media media)
    {
        var idPair = GetSideNoteKeyValueByMedia(media);
        return GetSideAnnotation(idPair.Key, idPair.Value);
    }

    /// <summary>
    /// Die Methode gibt bei Erfolg eine Annotation zurück, die zugeordnet werden kann. Wird keine gefunden, wird null zurückgegeben.
    /// </summary>
    public Annotation GetSideAnnotation(int typHerkunft, int idherkunft)
    {
        using var context = RichDbContextProvider.CreateContext();
        // Side annotations are the shown ones with no faction, meaning Idfraktion null or not
        // positive, so notes shared with a faction never come back here; as in
        // GetFactionAnnotation the newest match wins.
        var parameters = context.Annotations.AsNoTracking().Where(a => a.Anzeigen && a.Typherkunft == typHerkunft && a.Idherkunft == idherkunft && (a.Idfraktion <= 0 || a.Idfraktion == null)).OrderBy(a => a.Erstelltam).AsEnumerable().Where(a => a.Parameter.Get("type") == null || a.Parameter.Get("type") == "side");

        var tmp = parameters.Count();
        if (tmp > 1)
        {
            LoggingAdapter.Warn($"Es wurde mehr als eine SideAnnotation zur IdHerkunft {idherkunft} und TypHerkunft {typHerkunft} gefunden");
        }

        return parameters.LastOrDefault();
    }

    public bool MediasHaveAnnotations(IEnumerable<Media> medias)
    {
        // An empty sequence returns false before any context is created.
        if (medias.Count() == 0)
        {
            return false;
        }

        // The three id groups mirror GetKeyValueByMedia: D documents other than "T" by their own
        // Id, "T" documents by Idherkunft (origin type 505), and "A" media by Id (900). Media with
        // Id 0 or below are left out of all three.
        var dIds = medias.Where(m => m.Typ == "D" && m.Doktyp != "T" && m.Id > 0).Select(m => m.Id).ToArray();
        var tIds = medias.Where(m => m.Typ == "D" && m.Doktyp == "T" && m.Id > 0).Select(m => m.Idherkunft).ToArray();
        var aIds = medias.Where(m => m.Typ == "A" && m.Id > 0).Select(m => m.Id).ToArray();

        // Origin types for the D ids, one per Doktyp present: B 600, E 700, N 800. Every D id is
        // checked against every collected type, so with one B and one E document both ids are
        // matched against 600 and 700.
        List<int> rels = [];
        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "B"))
        {
            rels.Add(600);
        }

        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "E"))
        {
            rels.Add(700);
        }

        if (medias.Any(m => m.Typ == "D" && m.Doktyp == "N"))
        {
            rels.Add(800);
        }

        // The Or calls change this starter in place, which is why their return values are not
        // kept; each non-empty id group adds one alternative.
        var expr = PredicateBuilder.New<Annotation>();

        if (dIds.Length > 0)
        {
            expr.Or(a => rels.Contains(a.Typherkunft) && dIds.Contains(a.Idherkunft));
        }

        if (tIds.Length > 0)
        {
            expr.Or(a => a.Typherkunft == 505 && tIds.Contains(a.Idherkunft));
        }

        if (aIds.Length > 0)
        {
            expr.Or(a => a.Typherkunft == 900 && aIds.Contains(a.Idherkunft));
        }

        using var context = RichDbContextProvider.CreateContext();
        // True as soon as one matching row carries a typed annotation, one whose Parameter type is
        // set and not "side"; side notes do not count. The type check runs in memory over every
        // row the origin predicate matched.
        return context.Annotations.AsNoTracking()
           .Where(expr)
           .AsEnumerable()
           .Any(a => a.Parameter.Get("type") != null && a.Parameter.Get("type") != "side");
    }

    /// <summary>
    /// Speichert die Notiz zu einer Annotation ab.
    /// </summary>
    public void SaveAnnotation(string idRich, string note)
    {
        using var context = RichDbContextProvider.CreateContext();
        // Single throws when no row or more than one row has this Idrich; the row is loaded
        // tracked, so SaveChanges writes the changed Notiz.
        context.Annotations.Single(a => a.Idrich == idRich).Notiz = note;
        context.SaveChanges();
    }

    public void DeleteAnnotation(string idRich)
    {
        using var context = RichDbContextProvider.CreateContext();
        // Single throws unless the Idrich is found exactly once, so a missing row raises an
        // exception instead of being ignored.
        context.Annotations.Remove(context.Annotations.Single(a => a.Idrich == idRich));
        context.SaveChanges();
    }

    public Annotation CreateAnnotation(int typHerkunft, int idherkunft, string note, bool isShared, int scId)
    {
        var annotation = new Annotation(typHerkunft, idherkunft, scId) { Notiz = note };
        // Only a shared annotation gets the current faction, which makes it visible to the faction
        // queries; otherwise Idfraktion keeps whatever the constructor set.
        if (isShared)
        {
            annotation.Idfraktion = SCAdapter.IdFraktion;
        }

        using var context = RichDbContextProvider.CreateContext();
        context.Annotations.Add(annotation);
        context.SaveChanges();

        return annotation;
    }

    /// <summary>
    /// Maps a Media to the side-note origin pair. D documents: E gives (700, Id), N (800, Id), T
    /// (505, Idherkunft), and any other Doktyp except B leaves the switch for the fallback.
    /// Everything else, D/B included, goes down the chain: RIM with AK gives (905, Id), X (900,
    /// Id), S (100, Idherkunft), T (505, Idherkunft), B (200, Idherkunft).
    /// </summary>
    private static KeyValuePair<int, int> GetSideNoteKeyValueByMedia(Media m)
    {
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
        else if (m.Typ == "RIM" && m.Doktyp == "AK")
        {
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
            return new KeyValuePair<int, int>(200, m.Idherkunft);
        }

        // An unmapped Media yields the default pair (0, 0) after this debug log, so the callers
        // query origin type 0 and id 0 instead of failing.
        LibData.Tools.Logging.Debug("Fehler bei Zuordnung des Media-Objekts. (" + m.Name + ") (" + m.Doktyp + " " + m.Id + ")");
        return new KeyValuePair<int, int>();
    }

    /// <summary>
    /// Origin pair for typed annotations: any "A" media gives (900, Id) and any "RIM" media (905,
    /// Id) whatever its Doktyp, and a "T" document gives (505, Idherkunft). Other media go to
    /// ParseDoktyp with their own Id; a B document with Id 42 gives (600, 42).
    /// </summary>
    private static KeyValuePair<int, int> GetKeyValueByMedia(Media m)
    {
        if (m.Typ == "A")
        {
            return new KeyValuePair<int, int>(900, m.Id);
        }
        else if (m.Typ == "RIM")
        {
            return new KeyValuePair<int, int>(905, m.Id);
        }
        else if (m.Doktyp == "T")
        {
            return new KeyValuePair<int, int>(505, m.Idherkunft);
        }

        return new KeyValuePair<int, int>(ParseDoktyp(Convert.ToString(m.Doktyp)), m.Id);
    }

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
        }

        // An unknown Doktyp gives -1, so GetAnnotations then queries origin type -1.
        return -1;
    }
}

/// <summary>
/// Pairs an annotation with the Koerperschaft that created it and exposes the display values for
/// that note.
/// </summary>
public class AnnotationKoerperschaft(Annotation annotation, Koerperschaft koerperschaft)
{
    private readonly Koerperschaft Koerperschaft = koerperschaft;

    public Annotation Annotation { get; } = annotation;
    /// <summary>
    /// Shows the last change time, falling back to the creation time when Geaendertam is null, as
    /// day.month.year with 24-hour hours and minutes.
    /// </summary>
    public string Geaendertam => string.Format("{0:dd.MM.yyyy HH:mm}", Annotation.Geaendertam ?? Annotation.Erstelltam);
    public string Autor => Koerperschaft.GesamteBezeichnung;
    public string Notiz => Annotation.Notiz;
}
