/*
 * Holds a block of full text with its own `Id`, linked to a media item by `MediaId`.
 */
using System.ComponentModel.DataAnnotations;

namespace QUANOLIO_RICH.Models.dao;

public class Volltextindex
{
    [Key]
    public int Id { get; set; }
    
    public int MediaId { get; set; }
    
    public string Volltext { get; set; } = string.Empty;
}
