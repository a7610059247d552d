/*
 * Binds one JSON object to typed properties through Newtonsoft.Json, where each JsonProperty
 * string, not the C# name, decides which key is read. Nullable members accept JSON null or a
 * missing key. Non-nullable value types fall back to 0 or DateTime.MinValue when their key is
 * absent.
 */
namespace RimHttpClient.Models.Frakte
{
    using Newtonsoft.Json;

    public class GetAktenModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("idbesitzer")]
        public int Idbesitzer { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; set; } = default!;

        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        [JsonProperty("idherkunft")]
        public int Idherkunft { get; set; }

        [JsonProperty("typherkunft")]
        public int Typherkunft { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; } = default!;

        [JsonProperty("datei")]
        public string Datei { get; set; } = default!;

        [JsonProperty("dateigroesse")]
        public int Dateigroesse { get; set; }

        [JsonProperty("papierkorb")]
        public int Papierkorb { get; set; }

        /// <summary>
        /// This date is not nullable, so an explicit JSON null here makes Newtonsoft.Json throw,
        /// unlike the nullable dates below.
        /// </summary>
        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("geloeschtam")]
        public DateTime? Geloeschtam { get; set; }

        [JsonProperty("sharedfrom")]
        public int? Sharedfrom { get; set; }

        /// <summary>
        /// Left null when the sharedto key is missing, because the initializer only suppresses the
        /// nullable warning.
        /// </summary>
        [JsonProperty("sharedto")]
        public int[] Sharedto { get; set; } = default!;
    }
}
