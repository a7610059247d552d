/*
 * Stores one user setting under a caller-supplied `Name` key, with its `Value` and `Type` kept as
 * plain strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace QUANOLIO_RICH.Models.dao;

public class UserSetting
{
    [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
    public string Name { get; set; } = string.Empty;
    
    public string Value { get; set; } = string.Empty;
    
    public string Type { get; set; } = string.Empty;
}
