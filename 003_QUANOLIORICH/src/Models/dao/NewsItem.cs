/*
 * Stores news entries under the server's Id and fills them from two API shapes. The incremental
 * overloads read nullable dates with GetValueOrDefault, so a missing date becomes
 * DateTime.MinValue, and they take Gelesen from the model. The legacy overloads set Gelesen to
 * false and ArchivierenAb to DateTime.MaxValue. Both Update overloads leave Kategorien, Anlagen
 * and Bild alone, and both factories start with an empty category list.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.RegularExpressions;
using RimHttpClient.Models.News;

namespace QUANOLIO_RICH.Models.dao;

/// <summary>
///     A News Item
/// </summary>
public partial class NewsItem
{
    /// <summary>
    /// Not generated by the database; the server's news Id is stored unchanged and must be unique.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    public int IdStatus { get; set; }

    public string Betreff { get; set; } = string.Empty;

    public string Inhalt { get; set; } = string.Empty;

    public virtual List<NewsKategorie> Kategorien { get; set; } = [];

    public virtual List<Media> Anlagen { get; set; } = [];

    public bool Gelesen { get; set; }

    public DateTime GueltigVon { get; set; }

    public DateTime? GueltigBis { get; set; }

    public DateTime Erstelltam { get; set; }

    public DateTime? Geaendertam { get; set; }

    /// <summary>
    /// DateTime.MaxValue after a legacy create or update, or DateTime.MinValue from an incremental
    /// model that has no value.
    /// </summary>
    public DateTime ArchivierenAb { get; set; }

    public string Author { get; set; } = string.Empty;

    public int? Sortierung { get; set; }

    /// <summary>
    /// Foreign key behind Bild, pointing at the Media row by its primary key MediaId.
    /// </summary>
    public int? Idbild { get; set; }

    [ForeignKey("Idbild")] public virtual Media? Bild { get; set; }

    /// <summary>
    ///     Create a News item from an incremental API-Model
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static NewsItem CreateFromModel(NewsItemModelIncremental model)
    {
        // A missing Gueltigvon, Erstelltam or ArchivierenAb becomes DateTime.MinValue here, while
        // a missing Gueltigbis or Geaendertam stays null.
        return new NewsItem
        {
            Id = model.Id,
            IdStatus = model.Idstatus,
            Betreff = model.Betreff,
            Inhalt = model.Inhalt,
            Gelesen = model.Gelesen,
            GueltigVon = model.Gueltigvon.GetValueOrDefault(),
            GueltigBis = model.Gueltigbis,
            Erstelltam = model.Erstelltam.GetValueOrDefault(),
            Geaendertam = model.Geaendertam,
            ArchivierenAb = model.ArchivierenAb.GetValueOrDefault(),
            Author = model.Author ?? string.Empty,
            Sortierung = model.Sortierung,
            Kategorien = []
        };
    }

    /// <summary>
    ///     Create a News Item from a legacy API-Model
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static NewsItem CreateFromModel(NewsItemModelLegacy model)
    {
        // Gelesen and ArchivierenAb are not read from the model: the first starts false and the
        // second is DateTime.MaxValue.
        return new NewsItem
        {
            Id = model.Id,
            IdStatus = model.Idstatus,
            Betreff = model.Betreff,
            Inhalt = model.Inhalt,
            Gelesen = false,
            GueltigVon = model.Gueltigvon,
            GueltigBis = model.Gueltigbis,
            Erstelltam = model.Erstelltam,
            Geaendertam = model.Geaendertam,
            ArchivierenAb = DateTime.MaxValue,
            Author = model.Author ?? string.Empty,
            Sortierung = model.Sortierung,
            Kategorien = []
        };
    }

    /// <summary>
    ///     Update a news item using an imcremental API-Model
    /// </summary>
    /// <param name="model"></param>
    public void Update(NewsItemModelIncremental model)
    {
        // Id is the key and stays as is; categories, attachments and the image link are not
        // touched.
        IdStatus = model.Idstatus;
        Betreff = model.Betreff;
        Inhalt = model.Inhalt;
        Gelesen = model.Gelesen;
        GueltigVon = model.Gueltigvon.GetValueOrDefault();
        GueltigBis = model.Gueltigbis;
        Erstelltam = model.Erstelltam.GetValueOrDefault();
        Geaendertam = model.Geaendertam;
        ArchivierenAb = model.ArchivierenAb.GetValueOrDefault();
        Author = model.Author ?? string.Empty;
        Sortierung = model.Sortierung;
    }

    /// <summary>
    ///     Update a News Item using a legacy API-Model
    /// </summary>
    /// <param name="model"></param>
    public void Update(NewsItemModelLegacy model)
    {
        IdStatus = model.Idstatus;
        Betreff = model.Betreff;
        Inhalt = model.Inhalt;
        // Every legacy update sets the entry back to unread, replacing any earlier true value.
        Gelesen = false;
        GueltigVon = model.Gueltigvon;
        GueltigBis = model.Gueltigbis;
        Erstelltam = model.Erstelltam;
        Geaendertam = model.Geaendertam;
        ArchivierenAb = DateTime.MaxValue;
        Author = model.Author ?? string.Empty;
        Sortierung = model.Sortierung;
    }

    /// <summary>
    /// Source-generated matcher for line-break tags in any letter case, such as &lt;br&gt;,
    /// &lt;br/&gt; and &lt;br /&gt;.
    /// </summary>
    [GeneratedRegex("<br\\s?\\/?>", RegexOptions.IgnoreCase | RegexOptions.Multiline, "de-DE")]
    private static partial Regex BrRegex();
}
