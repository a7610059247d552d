/*
 * String lookups by key. One variant substitutes a single placeholder and one takes a dictionary
 * of substitutions. Bool and int readers and a parallel Rim-prefixed set of string, int and bool
 * readers complete the interface.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.Adapters;

public interface IStringsAdapter
{
    string GetString(string key);
    string GetString(string key, string placeholder, string substitution);
    string GetString(string key, Dictionary<string, string> substitutions);
    bool GetBool(string key);
    int GetInt(string key);

    string GetRimString(string key);
    int GetRimInt(string key);
    bool GetRimBool(string key);
}
