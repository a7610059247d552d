/*
 * Local database row for a group inside a faction, with owner, admin flag, timestamps and a list
 * of member bodies. CreateFromModel copies a server model including its id, and Update refreshes
 * the other scalar fields.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models.Frakte;

namespace QUANOLIO_RICH.Models.dao;

public class Gruppe
{
    [Key]
    [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    public int IdBesitzer { get; set; }
    public string Name { get; set; } = string.Empty;
    public int IdFraktion { get; set; }
    public bool IsAdmin { get; set; }
    public DateTime Erstellt { get; set; }
    public DateTime? Geaendert { get; set; }
    /// <summary>
    /// Neither method here fills this list, so members must be attached separately.
    /// </summary>
    public virtual List<Koerperschaft> Koerperschaften { get; set; } = [];

    public static Gruppe CreateFromModel(GetGruppenModel model)
    {
        return new Gruppe
        {
            Id = model.Id,
            IdBesitzer = model.Idbesitzer,
            Name = model.Name,
            IdFraktion = model.Idfraktion,
            IsAdmin = model.Isadmin,
            Erstellt = model.Erstelltam,
            Geaendert = model.Geaendertam
        };
    }

    /// <summary>
    /// Copies every scalar field except Id, and the Koerperschaften list is not changed.
    /// </summary>
    public void Update(GetGruppenModel model)
    {
        IdBesitzer = model.Idbesitzer;
        Name = model.Name;
        IdFraktion = model.Idfraktion;
        IsAdmin = model.Isadmin;
        Erstellt = model.Erstelltam;
        Geaendert = model.Geaendertam;
    }
}
