using System.Collections.Generic;
using System.Linq;
using RimHttpClient.Models;

namespace LibData.Data
{
    /// <summary>
    /// Named parameters of a document or an annotation. The text form is the server's, one
    /// "key = value;" pair a line, e.g. "color = red;\r\ntype = side;\r\n".
    /// </summary>
    public class ParametersCollection : Dictionary<string, string>
    {
        public ParametersCollection() { }

        /// <summary>
        /// Parts without '=' are skipped; a repeated key keeps its last value.
        /// </summary>
        public ParametersCollection(string serialized)
        {
            foreach (var pair in (serialized ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Split(';'))
            {
                var i = pair.IndexOf('=');
                if (i > 0)
                    this[pair.Substring(0, i).Trim()] = pair.Substring(i + 1).Trim();
            }
        }

        public ParametersCollection(IEnumerable<KeyValueModel> parameters)
        {
            foreach (var parameter in parameters ?? Enumerable.Empty<KeyValueModel>())
                this[parameter.Key] = parameter.Value;
        }

        /// <summary>
        /// Null when the key is missing.
        /// </summary>
        public string Get(string key) => TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// 0 when the key is missing or its value is no number.
        /// </summary>
        public int GetInt(string key) => int.TryParse(Get(key), out var value) ? value : 0;

        /// <summary>
        /// True once SetInt changed a value; Media.SaveParameters resets it.
        /// </summary>
        public bool ValuesChanged { get; set; }

        public void SetInt(string key, int value)
        {
            if (Get(key) == value.ToString())
                return;
            this[key] = value.ToString();
            ValuesChanged = true;
        }

        public override string ToString() => string.Concat(this.Select(p => $"{p.Key} = {p.Value};\r\n"));
    }
}
