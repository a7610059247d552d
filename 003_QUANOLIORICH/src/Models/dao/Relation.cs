using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models.Top;

namespace QUANOLIO_RICH.Models.dao;

public class Relation
{
    [Key] public int Id { get; set; }

    /// <summary>
    ///     Typ der Herkunft
    ///     2 - Kostenabgabe
    ///     4 - Kosten Antrag
    ///     5 - Tischvorlage
    ///     6 - Allgemeiner Antrag
    ///     7 - Bürgerfrageantrag
    ///     8 - Anregung Verwaltung
    ///     9 - Änderungsantrag
    ///     10 - Große Anfrage
    ///     11 - Kleine Anfrage
    ///     13 - Bericht
    ///     15 - Gelbe Karte
    ///     16 - Tagesordnung
    ///     17 - Niederschrift
    /// </summary>
    public int TypHerkunft { get; set; }

    public int IdHerkunft { get; set; }

    public Relation()
    {
    }

    /// <summary>
    /// Copies only the origin pair. Id is left at 0 so the database assigns it.
    /// </summary>
    public Relation(RelationModel model)
    {
        TypHerkunft = model.TypHerkunft;
        IdHerkunft = model.IdHerkunft;
    }
}
