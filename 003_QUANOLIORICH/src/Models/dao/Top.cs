/*
 * Stores one agenda item, which can be built from two source shapes. From a `TopModel` the caller
 * supplies the `Termin` id, and `Iditsitzung` is set to -1. From a `ToListItem` the termin id
 * comes from the item, `Idsitzung` is set to -1, and the tree fields are copied. Each shape has a
 * matching `Update` that refreshes content fields but leaves the ids set at creation alone.
 * `Sortierung` always comes from the caller, never from the model.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUANOLIO_RICH.Models.dao;

public class Top
{
    /// <summary>
    /// Neither factory sets `TopId`. Unlike `Termin.Id`, it has no `DatabaseGeneratedOption.None`.
    /// </summary>
    [Key]
    public int TopId { get; set; }
    public int? Idtop { get; set; }

    public string? GuidVorgang { get; set; }
    [ForeignKey("GuidVorgang")]
    public virtual Vorgang? Vorgang { get; set; }
    
    public int? Idvorlage { get; set; }
    [ForeignKey("Idvorlage")]
    public virtual Media? Vorlage { get; set; }
    
    public int? Idbeschluss { get; set; }
    [ForeignKey("Idbeschluss")]
    public virtual Media? Beschluss { get; set; }

    public int Idsitzung { get; set; }
    public int Iditsitzung { get; set; }
    public int Sortierung { get; set; }

    public int Ebene1 { get; set; }
    public int? Idblocknummer { get; set; }
    public string Topnrtext { get; set; } = string.Empty;
    public string Nummer { get; set; } = string.Empty;
    public string Bezeichnung { get; set; } = string.Empty;

    public virtual List<Media> Akten { get; set; } = [];

    public string Tree { get; set; } = string.Empty;

    public virtual List<Relation> Relations { get; set; } = [];

    public int? Idtermin { get; set; }
    [ForeignKey("Idtermin")]
    public virtual Termin? Termin { get; set; }

    /// <summary>
    /// `Lft`, `Rgt` and `Depth` are only set from a `ToListItem`; they stay 0 for items built from
    /// a `TopModel`.
    /// </summary>
    public int Lft { get; set; }
    public int Rgt { get; set; }
    public int Depth { get; set; }
    
    public int? Idanlage { get; set; }
    [ForeignKey("Idanlage")]
    public virtual Media? Anlage { get; set; }

    public static Top CreateTopFromModel(RimHttpClient.Models.Top.TopModel model, int idTermin, int sortierung) => new()
    {
        Idtop = model.Idtop,
        Idsitzung = model.Idsitzung,
        Sortierung = sortierung,
        Topnrtext = model.Topnrtext ?? string.Empty,
        Nummer = model.Nummer ?? string.Empty,
        Bezeichnung = model.Bezeichnung ?? string.Empty,
        Ebene1 = model.Ebene1,
        Idblocknummer = model.Idblocknummer,
        Idtermin = idTermin,
        Iditsitzung = -1
    };

    /// <summary>
    /// `Ebene1` is derived as `Depth` minus one, so depth 2 gives level 1. `Idblocknummer` is fixed
    /// at 100. `Bezeichnung` is copied here without the "" fallback that `Update` applies.
    /// </summary>
    public static Top CreateTopFromModel(RimHttpClient.Models.Top.ToListItem model, int sortierung) => new()
    {
        Idtermin = model.Idtermin,
        Iditsitzung = model.Id,
        Idsitzung = -1,
        Sortierung = sortierung,
        Topnrtext = model.Topnrtext ?? string.Empty,
        Bezeichnung = model.Bezeichnung,
        Ebene1 = model.Depth - 1,
        Idblocknummer = 100,
        Tree = model.Tree,
        Lft = model.Lft,
        Rgt = model.Rgt,
        Depth = model.Depth
    };

    /// <summary>
    /// `Idsitzung`, `Idtermin` and `Iditsitzung` are left unchanged, so the item stays attached to
    /// the same meeting.
    /// </summary>
    public void Update(RimHttpClient.Models.Top.TopModel model, int sortierung)
    {
        Idtop = model.Idtop;
        Sortierung = sortierung;
        Topnrtext = model.Topnrtext ?? string.Empty;
        Nummer = model.Nummer ?? string.Empty;
        Bezeichnung = model.Bezeichnung ?? string.Empty;
        Ebene1 = model.Ebene1;
        Idblocknummer = model.Idblocknummer;
    }

    /// <summary>
    /// `Idtermin` and `Iditsitzung` are not refreshed. `Ebene1` and `Idblocknummer` are recomputed
    /// exactly as in the matching factory.
    /// </summary>
    public void Update(RimHttpClient.Models.Top.ToListItem model, int sortierung)
    {
        Topnrtext = model.Topnrtext ?? string.Empty;
        Bezeichnung = model.Bezeichnung ?? string.Empty;
        Ebene1 = model.Depth - 1;
        Idblocknummer = 100;
        Tree = model.Tree;
        Lft = model.Lft;
        Rgt = model.Rgt;
        Depth = model.Depth;
        Sortierung = sortierung;
    }
}
