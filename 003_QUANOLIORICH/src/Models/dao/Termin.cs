/*
 * Holds one meeting date as a stored record, built from and refreshed by a `GetTermineModel`.
 * `CreateTerminFromModel` copies every scalar field, the key included, while `Update` copies the
 * same fields but keeps the existing `Id`. Null strings from the model become empty strings, so
 * the string properties stay non-null after either call. The document lists and `Tops` start
 * empty, and neither conversion method touches them.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUANOLIO_RICH.Models.dao;

public class Termin
{
    /// <summary>
    /// The key is not generated by the database. It must be set by the caller, as
    /// `CreateTerminFromModel` does from `model.Id`, and two rows with the same id clash.
    /// </summary>
    [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    public int Idtermintyp { get; set; }
    public int? Idgremium { get; set; }
    public int? Idfraktion { get; set; }
    public string Gremium { get; set; } = string.Empty;

    public DateTime Beginn { get; set; }
    public DateTime Ende { get; set; }
    public string Ort { get; set; } = string.Empty;
    public string Bemerkung { get; set; } = string.Empty;
    public string Uebersicht { get; set; } = string.Empty;
    public string GesamteUebersicht { get; set; } = string.Empty;

    public int Idstatusel { get; set; }
    public int Idstatusns { get; set; }

    /// <summary>
    /// Stays null when the model carries no value, because it is copied straight across.
    /// </summary>
    public DateTime? Aktualisiert { get; set; }

    // Videoconference
    public string VideoconferenceSystem { get; set; } = string.Empty;
    public string VideoconferenceLink { get; set; } = string.Empty;
    public string VideoconferenceLinkDescription { get; set; } = string.Empty;
    public string VideoconferenceId { get; set; } = string.Empty;
    public string VideoconferenceCode { get; set; } = string.Empty;
    public string VideoconferenceNotice { get; set; } = string.Empty;
    public string VideoconferenceTiptext { get; set; } = string.Empty;

    /// <summary>
    /// Each collection starts as an empty list, never null. It is filled by code other than the two
    /// conversion methods here.
    /// </summary>
    public virtual List<Media> Einladungen { get; set; } = [];
    public virtual List<Media> Niederschriften { get; set; } = [];
    public virtual List<Media> Anlagen { get; set; } = [];
    public virtual List<Media> Vorlagen { get; set; } = [];
    public virtual List<Genehmigungsvermerk> Genehmigungsvermerke { get; set; } = [];

    public virtual List<Media> Akten { get; set; } = [];

    public virtual List<Top> Tops { get; set; } = [];

    // Conversion methods
    public static Termin CreateTerminFromModel(RimHttpClient.Models.GetTermineModel model) => new()
    {
        Id = model.Id,
        Idtermintyp = model.Idtermintyp,
        Idgremium = model.Idgremium,
        Idfraktion = model.Idfraktion,
        Gremium = model.Gremium ?? string.Empty,
        Beginn = model.Beginn,
        Ende = model.Ende,
        Ort = model.Ort,
        Bemerkung = model.Bemerkung ?? string.Empty,
        Uebersicht = model.Uebersicht ?? string.Empty,
        GesamteUebersicht = model.Gesamteuebersicht ?? string.Empty,
        Idstatusel = model.Idstatusel,
        Idstatusns = model.Idstatusns,
        Aktualisiert = model.Aktualisiert,
        VideoconferenceSystem = model.VideoconferenceSystem ?? string.Empty,
        VideoconferenceLink = model.VideoconferenceLink ?? string.Empty,
        VideoconferenceLinkDescription = model.VideoconferenceLinkDescription ?? string.Empty,
        VideoconferenceId = model.VideoconferenceId ?? string.Empty,
        VideoconferenceCode = model.VideoconferenceCode ?? string.Empty,
        VideoconferenceNotice = model.VideoconferenceNotice ?? string.Empty,
        VideoconferenceTiptext = model.VideoconferenceTiptext ?? string.Empty
    };

    /// <summary>
    /// Refreshes a loaded entity in place. It copies the same fields as `CreateTerminFromModel`
    /// except `Id`, so the row keeps its key and its related lists. For example, a model with
    /// `Bemerkung` null leaves `Bemerkung` as "".
    /// </summary>
    public void Update(RimHttpClient.Models.GetTermineModel model)
    {
        Idtermintyp = model.Idtermintyp;
        Idgremium = model.Idgremium;
        Idfraktion = model.Idfraktion;
        Gremium = model.Gremium ?? string.Empty;
        Beginn = model.Beginn;
        Ende = model.Ende;
        // Unlike the neighbouring strings, `Ort` is assigned without a fallback to "".
        Ort = model.Ort;
        Bemerkung = model.Bemerkung ?? string.Empty;
        Uebersicht = model.Uebersicht ?? string.Empty;
        GesamteUebersicht = model.Gesamteuebersicht ?? string.Empty;
        Idstatusel = model.Idstatusel;
        Idstatusns = model.Idstatusns;
        Aktualisiert = model.Aktualisiert;
        VideoconferenceSystem = model.VideoconferenceSystem ?? string.Empty;
        VideoconferenceLink = model.VideoconferenceLink ?? string.Empty;
        VideoconferenceLinkDescription = model.VideoconferenceLinkDescription ?? string.Empty;
        VideoconferenceId = model.VideoconferenceId ?? string.Empty;
        VideoconferenceCode = model.VideoconferenceCode ?? string.Empty;
        VideoconferenceNotice = model.VideoconferenceNotice ?? string.Empty;
        VideoconferenceTiptext = model.VideoconferenceTiptext ?? string.Empty;
    }
}
