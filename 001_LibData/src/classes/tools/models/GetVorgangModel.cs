/*
 * Gathers nested models for one JSON object: single MediaModel entries, two MediaModel lists, a
 * BeratungModel list and one GenehmigungsvermerkModel, all filled by Newtonsoft.Json from their
 * keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetVorgangModel : Model
    {
        /// <summary>
        /// Both ids are nullable and use camel-cased keys, unlike the lowercase keys elsewhere in
        /// this object.
        /// </summary>
        [JsonProperty("idTop")]
        public int? IdTop { get; set; }

        [JsonProperty("idSitzung")]
        public int? IdSitzung { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("nummer")]
        public string Nummer { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; }

        [JsonProperty("federfuehrung")]
        public string Federfuehrung { get; set; }

        [JsonProperty("vorlage")]
        public MediaModel Vorlage { get; set; }

        /// <summary>
        /// Missing list keys leave these properties null, not empty, so code iterating them must
        /// check for null first.
        /// </summary>
        [JsonProperty("korrespondierendevorlage")]
        public List<MediaModel> Korrespondierendevorlage { get; set; }

        [JsonProperty("ergaenzendevorlage")]
        public List<MediaModel> Ergaenzendevorlage { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel Beschluss { get; set; }

        [JsonProperty("niederschrift")]
        public MediaModel Niederschrift { get; set; }

        [JsonProperty("beratungsfolge")]
        public List<BeratungModel> Beratungsfolge { get; set; }

        [JsonProperty("genehmigungsvermerk")]
        public GenehmigungsvermerkModel Genehmigungsvermerk { get; set; }
    }
}
