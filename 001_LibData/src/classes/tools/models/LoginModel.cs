/*
 * Login reply. It extends ResponseModel with second-factor fields and a webservice token.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class LoginModel : ResponseModel
    {
        [JsonProperty(PropertyName = "secondfactorstatus")]
        public int SecondFactorStatus { get { return _SecondFactorStatus; } set { _SecondFactorStatus = value; } }

        [JsonProperty(PropertyName = "secondfactorsecret")]
        public string SecondFactorSecret { get { return _SecondFactorSecret; } set { _SecondFactorSecret = value; } }

        /// <summary>
        /// These defaults survive deserialization when the keys are absent. The status then reads
        /// -1 and the secret reads an empty string, not 0 or null.
        /// </summary>
        private int _SecondFactorStatus = -1;
        private string _SecondFactorSecret = string.Empty;

        [JsonProperty("wsToken")]
        public string WebserviceToken { get; set; }
    }
}
