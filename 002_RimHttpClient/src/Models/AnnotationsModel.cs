/*
 * Maps one annotation record to and from JSON through Newtonsoft.Json, with each property bound to
 * the lowercase key in its JsonProperty attribute. Nullable members accept a JSON null or a
 * missing key, and non-nullable ones fall back to their default when the key is absent.
 */
using System;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class AnnotationsModel
    {
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("idrich")]
        public string Idrich { get; [param: AllowNull] set; }

        /// <summary>
        /// Being a plain int, a JSON null here makes Newtonsoft throw, while a missing key leaves
        /// 0.
        /// </summary>
        [JsonProperty("idherkunft")]
        public int Idherkunft { get; set; }

        [JsonProperty("typherkunft")]
        public int Typherkunft { get; set; }

        [JsonProperty("idfraktion")]
        public int? Idfraktion { get; set; }

        [JsonProperty("notiz")]
        public string Notiz { get; [param: AllowNull] set; }

        [JsonProperty("parameter")]
        public string Parameter { get; [param: AllowNull] set; }

        [JsonProperty("anzeigen")]
        public bool Anzeigen { get; set; }

        /// <summary>
        /// A missing key leaves DateTime.MinValue here, unlike the nullable Geaendertam below,
        /// which stays null.
        /// </summary>
        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("erstelltvon")]
        public int Erstelltvon { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("geaendertvon")]
        public int? Geaendertvon { get; set; }
    }
}
