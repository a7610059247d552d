/*
 * Records one new-item notice from the server under a database key of its own. CreateFromModel
 * copies the fields and marks the item as read only when the server sends Gelesen as the string
 * "1".
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models.dao;

public class NewInformationItem
{
    [Key] public int NewInformationItemId { get; set; }
    
    public int Id { get; set; }
    public string Typ { get; set; } = string.Empty;
    public string Doktyp { get; set; } = string.Empty;
    public bool Ablage { get; set; }
    public bool Gelesen { get; set; }

    public static NewInformationItem CreateFromModel(GetNewItemsModel model)
    {
        return new NewInformationItem
        {
            Id = model.Id,
            Typ = model.Typ,
            Doktyp = model.Doktyp,
            Ablage = model.Ablage,
            Gelesen = model.Gelesen == "1"
        };
    }
}
