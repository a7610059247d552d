/*
 * Receives a JSON array of strings under codes; a missing key leaves Codes null rather than empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GenerateBackupCodesModel : Model
    {
        [JsonProperty("codes")]
        public List<String> Codes { get; set; }
    }
}
