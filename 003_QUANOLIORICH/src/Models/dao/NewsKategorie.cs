using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.News;

namespace QUANOLIO_RICH.Models.dao;

/// <summary>
///     A News Category
/// </summary>
public class NewsKategorie
{
    /// <summary>
    /// Category ids come from the server and are used as the key directly.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    public int IdStatus { get; set; }

    public int? IdParent { get; set; }

    public string Bezeichnung { get; set; } = string.Empty;

    public string Typ { get; set; } = string.Empty;

    public virtual List<NewsItem> News { get; set; } = [];

    [ForeignKey("IdParent")] public virtual NewsKategorie? Parent { get; set; }

    /// <summary>
    ///     Create a News category from a incremental API-Model
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static NewsKategorie CreateFromModel(NewsKategorieModelIncremental model)
    {
        // Only the multi-category model carries IdParent. Categories created here have no parent.
        return new NewsKategorie
        {
            Id = model.Id,
            Bezeichnung = model.Bezeichnung,
            Typ = model.Typ,
            IdStatus = model.Idstatus
        };
    }

    /// <summary>
    ///     Create a News category from a legacy API-Model
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static NewsKategorie CreateFromModel(GetNewsModelLegacy model)
    {
        return new NewsKategorie
        {
            Id = model.Id,
            Bezeichnung = model.Bezeichnung,
            Typ = model.Typ,
            IdStatus = model.Idstatus
        };
    }

    public static NewsKategorie CreateFromModel(NewsKategorieModelMultiCategory model)
    {
        return new NewsKategorie
        {
            Id = model.Id,
            Bezeichnung = model.Bezeichnung,
            Typ = model.Typ,
            IdStatus = model.Idstatus,
            IdParent = model.IdParent
        };
    }

    /// <summary>
    ///     Update a News Category using an incremental API-Model
    /// </summary>
    /// <param name="model"></param>
    public void Update(NewsKategorieModelIncremental model)
    {
        // IdParent is not touched here, so a parent set by the multi-category model survives this
        // update.
        Bezeichnung = model.Bezeichnung;
        Typ = model.Typ;
        IdStatus = model.Idstatus;
    }

    /// <summary>
    ///     Update a News Category using a legacy API-Model
    /// </summary>
    /// <param name="model"></param>
    public void Update(GetNewsModelLegacy model)
    {
        Bezeichnung = model.Bezeichnung;
        Typ = model.Typ;
        IdStatus = model.Idstatus;
    }

    /// <summary>
    /// Here IdParent is overwritten, including to null, which detaches the category from its
    /// parent.
    /// </summary>
    public void Update(NewsKategorieModelMultiCategory model)
    {
        Bezeichnung = model.Bezeichnung;
        Typ = model.Typ;
        IdStatus = model.Idstatus;
        IdParent = model.IdParent;
    }
}
