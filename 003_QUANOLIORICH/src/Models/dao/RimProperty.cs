/*
 * Stores one server property as a string key and value. The key is supplied by the code rather
 * than generated by the database, and a parameterless constructor is also provided.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUANOLIO_RICH.Models.dao;

/// <summary>
///     A key-value pair for a server property
/// </summary>
public class RimProperty
{
    public RimProperty()
    {
    }

    public RimProperty(string key, string value)
    {
        Key = key;
        Value = value;
    }

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public string Key { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;
}
