/*
 * Local database row for a committee, copied from a server model. The sort position is passed in
 * separately rather than taken from the model.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public class Gremium
{
    [Key]
    [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    public string Bezeichnung { get; set; } = string.Empty;
    public int Gruppierung { get; set; }
    public int Sortierung { get; set; }
    public bool Eigenes { get; set; }

    /// <summary>
    /// The caller supplies sortierung, so the display order comes from the caller rather than from
    /// the model.
    /// </summary>
    public static Gremium CreateFromModel(GetGremienModel model, int sortierung)
    {
        return new Gremium
        {
            Id = model.Id,
            Bezeichnung = model.Bezeichnung,
            Gruppierung = model.Gruppierung,
            Sortierung = sortierung,
            Eigenes = model.Eigenes
        };
    }

    public void Update(GetGremienModel model, int sortierung)
    {
        Bezeichnung = model.Bezeichnung;
        Gruppierung = model.Gruppierung;
        Sortierung = sortierung;
        Eigenes = model.Eigenes;
    }
}
