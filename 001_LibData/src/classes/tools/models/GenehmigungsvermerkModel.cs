/*
 * Maps the JSON object nested in GetVorgangModel.Genehmigungsvermerk; Id is a plain int, the other
 * numbers are nullable, and Beschluss nests a MediaModel.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class GenehmigungsvermerkModel : Model
    {
        /// <summary>
        /// A missing id deserializes as 0, so 0 cannot be told apart from an absent key.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("doktyp")]
        public String Doktyp { get; set; }

        [JsonProperty("idherkunft")]
        public int? Idherkunft { get; set; }

        [JsonProperty("abweichend")]
        public int? Abweichend { get; set; }

        [JsonProperty("idgremium")]
        public int? Idgremium { get; set; }

        [JsonProperty("idkennung")]
        public int? Idkennung { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel Beschluss { get; set; }
    }
}
