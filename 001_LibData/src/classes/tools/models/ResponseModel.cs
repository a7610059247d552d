/*
 * Generic server reply. GetCode and GetMessage pick the code and message from whichever of the two
 * failure field sets the server filled.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class ResponseModel : Model
    {
        [JsonProperty("success")] public bool Success { get; set; }

        [JsonProperty("failureCode")] public string FailureCode { get; set; }

        [JsonProperty("failureReason")] public string FailureReason { get; set; }

        [JsonProperty("data")] public Dictionary<string, string>[] Data { get; set; }

        [JsonProperty("error")] public string Error { get; set; }

        [JsonProperty("code")] public int Code { get; set; }

        public int GetCode()
        {
            // For example, FailureCode "404" returns 404, while "abc" or null falls back to Code.
            // Code is 0 when the key is absent.
            if (FailureCode != null && int.TryParse(FailureCode, out var tmp))
            {
                return tmp;
            }

            return Code;
        }

        public string GetMessage()
        {
            // Falls back to Error only when FailureReason is null. Both can be null.
            return FailureReason ?? Error;
        }
    }
}
