/*
 * Local database row for one consultation step of a proceeding, covering date, committee, status,
 * block number and vote. It links to its proceeding through VorgangGuid and to an optional
 * decision document through Idbeschluss. Rows are built from server models by CreateFromModel.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using RimHttpClient.Models.Vorgang;

namespace QUANOLIO_RICH.Models.dao;

public class Beratung
{
    /// <summary>
    /// String GUID key that the database does not generate.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public string Guid { get; set; } = System.Guid.NewGuid().ToString();

    public string? VorgangGuid { get; [param: AllowNull] set; }
    [ForeignKey("VorgangGuid")] public virtual Vorgang? Vorgang { get; [param: AllowNull] set; }
    public int? Idtermin { get; set; }
    public DateTime Termin { get; set; }
    public int? Idgremium { get; set; }
    public string? Gremium { get; set; }
    public int? Idstatusns { get; set; }
    public int? Idblocknummer { get; set; }
    public int? Anzahlabstimmung { get; set; }
    public string Abstimmung { get; set; } = string.Empty;
    public int? Idbeschluss { get; set; }
    [ForeignKey("Idbeschluss")] public virtual Media? Beschluss { get; set; }

    /// <summary>
    /// Each call creates a new Guid, so converting the same model twice gives two distinct rows.
    /// The proceeding is set through the navigation property rather than VorgangGuid. A null
    /// Abstimmung becomes an empty string, and Beschluss is left unset.
    /// </summary>
    public static Beratung CreateFromModel(BeratungModel model, Vorgang vorgang)
    {
        return new Beratung
        {
            Guid = System.Guid.NewGuid().ToString(),
            Vorgang = vorgang,
            Idtermin = model.Idtermin,
            Termin = model.Termin,
            Idgremium = model.Idgremium,
            Gremium = model.Gremium,
            Idstatusns = model.Idstatusns,
            Idblocknummer = model.Idblocknummer,
            Anzahlabstimmung = model.Anzahlabstimmung,
            Abstimmung = model.Abstimmung ?? string.Empty
        };
    }
}
