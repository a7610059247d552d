/*
 * Holds a chat system group and copies its fields from SystemgroupModel, once on creation through
 * CreatFromModel and again on each Update. Update leaves Id and Koerperschaften untouched.
 */
using RimHttpClient.Models.Chat;

namespace QUANOLIO_RICH.Models.dao;

public class Systemgroup
{
    public int Id { get; set; }

    /// <summary>
    /// Herkunftstyp o Systemgruppe
    /// 1 - Gremium      (noch nicht angelegt)
    /// 2 - Fraktion      (noch nicht angelegt)
    /// 101 - Allgemein
    /// 102 - Private Nachrichten
    /// </summary>
    public int TypHerkunft { get; set; }

    /// <summary>
    /// Named values for TypHerkunft; the property itself stays an int, so numbers outside this list
    /// can still be stored.
    /// </summary>
    public enum TypHerkunftValue
    {
        GREMIUM = 1,
        FRAKTION = 2,
        GENERAL = 101,
        PRIVATE = 102
    }

    // Id der Herkunft für Systemgruppen vom Typ 1 und 2 
    public int? IdHerkunft { get; set; }

    public int Sortierung { get; set; }
    public DateTime Erstellt { get; set; }
    public DateTime? Geaendert { get; set; }

    public string Name { get; set; } = string.Empty;

    public virtual List<Koerperschaft> Koerperschaften { get; set; } = [];

    /// <summary>
    /// Returns an unsaved group whose Koerperschaften list starts empty; member links are not
    /// filled from the model.
    /// </summary>
    public static Systemgroup CreatFromModel(SystemgroupModel model)
    {
        return new Systemgroup
        {
            Id = model.Id,
            TypHerkunft = model.TypHerkunft,
            IdHerkunft = model.IdHerkunft,
            Name = model.Name,
            Sortierung = model.Sortierung,
            Erstellt = model.ErstelltAm,
            Geaendert = model.GeaendertAm
        };
    }
    /// <summary>
    /// Copies every field except Id, so the group keeps its identity and its Koerperschaften list
    /// across updates.
    /// </summary>
    public void Update(SystemgroupModel model)
    {
        TypHerkunft = model.TypHerkunft;
        IdHerkunft = model.IdHerkunft;
        Name = model.Name;
        Sortierung=model.Sortierung;
        Erstellt=model.ErstelltAm;
        Geaendert=model.GeaendertAm;
    }
}
