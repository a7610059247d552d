/*
 * Wraps a string-to-string dictionary without a JsonProperty attribute, so its JSON key is the
 * property name.
 */
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class PropertiesModel:Model
    {
        public Dictionary<string,string> Properties { get; set; }
    }
}
