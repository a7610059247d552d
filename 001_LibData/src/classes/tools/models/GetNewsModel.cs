/*
 * Maps one JSON object that groups NewsItemModel entries under elemente, alongside its own id,
 * typ, bezeichnung and idstatus. GetNewsModelIncremental has the same keys but holds
 * NewsItemModelIncremental entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetNewsModel : Model
    {
        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("elemente")]
        public List<NewsItemModel> Elemente { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }
    }
}
