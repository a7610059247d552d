/*
 * Stores one setting as a pair of strings, keyed by the name of a RichSettingKey value, which the
 * second constructor converts to text with ToString.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.Models.dao;

public class RichSetting
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public string Bezeichnung { get; set; } = string.Empty;

    public string Einstellung { get; set; } = string.Empty;

    public RichSetting()
    {
    }

    public RichSetting(RichSettingKey bezeichnung, string einstellung)
    {
        // The enum member's name becomes the key, so renaming a member changes which stored row it
        // finds.
        Bezeichnung = bezeichnung.ToString();
        Einstellung = einstellung;
    }
}
