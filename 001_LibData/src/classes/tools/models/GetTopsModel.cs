/*
 * Documents for one appointment, grouped by kind. It holds lists of MediaModel for invitations,
 * minutes, templates and attachments, approval notes, and the agenda items as TopModel.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetTopsModel : Model
    {
        [JsonProperty(PropertyName = "idTermin")]
        public int IdTermin { get; set; }

        /// <summary>
        /// Each list is null when its key is missing from the payload, so check before enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "einladungen")]
        public List<MediaModel> Einladungen { get; set; }

        [JsonProperty(PropertyName = "niederschriften")]
        public List<MediaModel> Niederschriften { get; set; }

        [JsonProperty(PropertyName = "genehmigungsvermerke")]
        public List<GenehmigungsvermerkModel> Genehmigungsvermerke { get; set; }

        [JsonProperty(PropertyName = "vorlagen")]
        public List<MediaModel> Vorlagen { get; set; }

        [JsonProperty(PropertyName = "anlagen")]
        public List<MediaModel> Anlagen { get; set; }

        [JsonProperty(PropertyName = "tops")]
        public List<TopModel> Tops { get; set; }
    }
}
