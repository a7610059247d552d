/*
 * Declares text lookup by key, with placeholder substitution given as one pair or as a dictionary.
 * It also declares a separate Rim lookup that takes property maps, and a Rim boolean read.
 */
using QUANOLIO_RICH.Utils;
using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    public interface IStringsProvider
    {
        string GetString(string key);
        string GetString(string key, string placeholder, string substitution);
        string GetString(string key, Dictionary<string, string> substitutions);
        string GetRimString(string key);
        string GetRimString(string key, Dictionary<string, string> properties);
        bool GetRimBool(string key);
    }
}
