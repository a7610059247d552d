/*
 * Local database row for a faction, copied from a server model. The sort position is passed in
 * separately rather than taken from the model.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public class Fraktion
{
    [Key]
    [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    public string Bezeichnung { get; set; } = string.Empty;
    public int Gruppierung { get; set; }
    public int Sortierung { get; set; }
    public bool Eigene { get; set; }

    /// <summary>
    /// The caller supplies sortierung, for example the position of the model in the received list,
    /// so that order survives in the database.
    /// </summary>
    public static Fraktion CreateFromModel(GetFraktionenModel model, int sortierung)
    {
        return new Fraktion
        {
            Id = model.Id,
            Bezeichnung = model.Bezeichnung,
            Gruppierung = model.Gruppierung,
            Sortierung = sortierung,
            Eigene = model.Eigene
        };
    }

    public void Update(GetFraktionenModel model, int sortierung)
    {
        Bezeichnung = model.Bezeichnung;
        Gruppierung = model.Gruppierung;
        Sortierung = sortierung;
        Eigene = model.Eigene;
    }
}
