/*
 * Holds one string key/value pair, used as list elements in MediaModel.Parameter and
 * GetUserInformationModel.Menuitems.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class KeyValueModel
    {
        [JsonProperty("key")]
        public string Key { get; [param: AllowNull] set; }

        [JsonProperty("value")]
        public string Value { get; [param: AllowNull] set; }
    }
}
