/*
 * Maps one JSON object with an owner id, timestamps and a nested member array, where each entry
 * deserializes as a GetKoerperschaftenModel.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class GetGruppenModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("idbesitzer")]
        public int Idbesitzer { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// A plain int here, while GetKoerperschaftenModel and GetUserInformationModel use int?, so
        /// a JSON null for idfraktion fails deserialization of this model.
        /// </summary>
        [JsonProperty("idfraktion")]
        public int Idfraktion { get; set; }

        [JsonProperty("isadmin")]
        public bool Isadmin { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("geloeschtam")]
        public DateTime? Geloeschtam { get; set; }

        [JsonProperty("member")]
        public GetKoerperschaftenModel[] Member { get; set; }
    }
}
