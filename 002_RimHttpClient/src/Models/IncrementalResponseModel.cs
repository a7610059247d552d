/*
 * Wraps a payload of type T with the server's timestamp, which is DateTime.MinValue if
 * "serverDateTime" is absent.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace RimHttpClient.Models
{
    public class IncrementalResponseModel<T>
    {
        [JsonProperty("data")]
        public T Data { get; [param: AllowNull] set; }

        [JsonProperty("serverDateTime")]
        public DateTime ServerDateTime { get; set; }
    }
}
