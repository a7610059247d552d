/*
 * Local database row for one entry in a favourites collection, pointing to an origin item by type
 * and id. CreateFromModel copies a server model including its id, and Update refreshes every other
 * field from a later model.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public class FavoritesItem
{
    [Key]
    [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    public int IdCollection { get; set; }
    public int TypHerkunft { get; set; }
    public int IdHerkunft { get; set; }
    public DateTime ErstelltAm { get; set; }
    public DateTime? GeaendertAm { get; set; }
    /// <summary>
    /// A soft-delete timestamp kept on the row; null means no deletion date has been recorded.
    /// </summary>
    public DateTime? GeloeschtAm { get; set; }

    public static FavoritesItem CreateFromModel(FavoritesItemModel model)
    {
        return new FavoritesItem
        {
            Id = model.Id,
            IdCollection = model.IdCollection,
            TypHerkunft = model.TypHerkunft,
            IdHerkunft = model.IdHerkunft,
            ErstelltAm = model.ErstelltAm,
            GeaendertAm = model.GeaendertAm,
            GeloeschtAm = model.GeloeschtAm
        };
    }

    /// <summary>
    /// Copies every field except Id, including the creation and deletion timestamps.
    /// </summary>
    public void Update(FavoritesItemModel model)
    {
        IdCollection = model.IdCollection;
        TypHerkunft = model.TypHerkunft;
        IdHerkunft = model.IdHerkunft;
        ErstelltAm = model.ErstelltAm;
        GeaendertAm = model.GeaendertAm;
        GeloeschtAm = model.GeloeschtAm;
    }
}
