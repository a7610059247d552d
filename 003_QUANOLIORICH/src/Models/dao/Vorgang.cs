/*
 * Describes one procedure item keyed by a GUID string, created when the object is constructed. It
 * can be built from a `GetVorgangModel`, and `Update` later refreshes the same fields. It can also
 * be derived from an agenda `Top` through `CreateVorgangDummy`. `GetName` produces a display
 * label, preferring the linked `Vorlage` number over the item's own `Nummer`.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUANOLIO_RICH.Models.dao;

public class Vorgang
{
    [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
    public string Guid { get; set; } = System.Guid.NewGuid().ToString();
    
    public string Typ { get; set; } = string.Empty;
    public int? Idsitzung { get; set; }
    public int? Idtop { get; set; }
    public int Iditsitzung { get; set; }
    public int? Idvorlage;
    public string Nummer { get; set; } = string.Empty;
    public string Betreff { get; set; } = string.Empty;
    public string Federfuehrung { get; set; } = string.Empty;
    
    [ForeignKey("Idvorlage")]
    public virtual Media? Vorlage { get; set; }
    
    public int? Idbeschluss { get; set; }
    [ForeignKey("Idbeschluss")]
    public virtual Media? Beschluss { get; set; }
    
    public int? Idniederschrift { get; set; }
    [ForeignKey("Idniederschrift")]
    public virtual Media? Niederschrift { get; set; }
    
    public int? Idgenemigungsvermerk { get; set; }
    [ForeignKey("Idgenemigungsvermerk")]
    public virtual Genehmigungsvermerk? Genehmigungsvermerk { get; set; }
    
    public virtual List<Beratung> Beratungsfolge { get; set; } = [];
    public virtual List<Media> ErgaenzendeVorlagen { get; set; } = [];
    public virtual List<Media> KorrespondierendeVorlagen { get; set; } = [];
    public virtual List<Media> Akten { get; set; } = [];

    #region Methods

    /// <summary>
    /// `Iditsitzung` stays 0, and no `Vorlage` is linked here.
    /// </summary>
    public static Vorgang CreateVorgangFromModel(RimHttpClient.Models.Vorgang.GetVorgangModel model) => new() 
    { 
        Idsitzung = model.IdSitzung, 
        Idtop = model.IdTop,
        Typ = model.Typ,
        Nummer = model.Nummer, 
        Betreff = model.Betreff, 
        Federfuehrung = model.Federfuehrung ?? string.Empty
    };

    /// <summary>
    /// `Typ` depends on `Idtop`. A value above 0 gives "Vorlage", while null, 0 or a negative value
    /// gives "Tagesordnungspunkt". The `Vorlage` reference is the same object as the `Top`'s own.
    /// </summary>
    public static Vorgang CreateVorgangDummy(Top t) => new()
    {
        Idtop = t.Idtop,
        Idsitzung = t.Idsitzung,
        Iditsitzung = t.Iditsitzung,
        Betreff = t.Bezeichnung,
        Nummer = t.Topnrtext,
        Vorlage = t.Vorlage,
        Guid = System.Guid.NewGuid().ToString(),
        Typ = t.Idtop > 0 ? "Vorlage" : "Tagesordnungspunkt"
    };

    /// <summary>
    /// Refreshes the same fields the factory sets and keeps the existing `Guid`.
    /// </summary>
    public void Update(RimHttpClient.Models.Vorgang.GetVorgangModel model)
    {
        Idsitzung = model.IdSitzung;
        Idtop = model.IdTop;
        Typ = model.Typ;
        Nummer= model.Nummer;
        Betreff = model.Betreff;
        Federfuehrung = model.Federfuehrung ?? string.Empty;
    }
    
    /// <summary>
    /// Returns "number + public/non-public text", trimmed. For example, `Vorlage.Nummer` "12" with
    /// `Idkennung` 0 gives "12 " + `offentlich`, any other value gives `noeffentlich`, and a null
    /// `Idkennung` gives "12". Without a `Vorlage` or its number, the item's own `Nummer` is
    /// returned.
    /// </summary>
    public string GetName(string offentlich, string noeffentlich)
    {
        var nummerText = Vorlage?.Nummer;
        if (nummerText != null)
        {
            var idkennungText = Vorlage?.Idkennung is { } idkennung
                ? (idkennung == 0 ? offentlich : noeffentlich)
                : string.Empty;
            return (nummerText + " " + idkennungText).Trim();
        }
        return Nummer;
    }

#endregion
}
