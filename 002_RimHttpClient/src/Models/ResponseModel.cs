/*
 * Binds a response with a success flag, failure and error fields, a code, and data as an array of
 * string dictionaries.
 */
namespace RimHttpClient.Models
{
    using Newtonsoft.Json;
    public class ResponseModel
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("failureCode")]
        public int? FailureCode { get; set; }

        [JsonProperty("failureReason")]
        public string FailureReason { get; set; } = default!;

        [JsonProperty("data")]
        public Dictionary<string, string>[] Data { get; set; } = default!;

        [JsonProperty("error")]
        public string Error { get; set; } = default!;

        [JsonProperty("code")]
        public int Code { get; set; }

        /// <summary>
        /// Returns FailureReason unless it is null, otherwise Error. An empty FailureReason is
        /// still returned, and if both are null the result is null.
        /// </summary>
        public string GetMessage() => this.FailureReason?? this.Error;
    }
}
