/*
 * Holds one string key and one string value; GetServerInformationModel and GetUserInformationModel
 * keep lists of these.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class KeyValueModel : Model
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public String Value { get; set; }
    }
}
