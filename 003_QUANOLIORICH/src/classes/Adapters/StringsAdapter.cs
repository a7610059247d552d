/*
 * Instance wrapper over the static lookups on the Application class, forwarding each key as is.
 * Plain and Rim variants map to separate static lookups. The two substitution overloads pass
 * either one placeholder with its replacement or a dictionary of placeholder-to-value pairs, as
 * LicenseMiddleware does with "%@" for the expiry date.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.Adapters;

public class StringsAdapter : IStringsAdapter
{
    public bool GetBool(string key)
    {
        return Application.GetBool(key);
    }

    public int GetInt(string key)
    {
        return Application.GetInt(key);
    }

    public bool GetRimBool(string key)
    {
        return Application.GetRimBool(key);
    }

    public int GetRimInt(string key)
    {
        return Application.GetRimInt(key);
    }

    public string GetRimString(string key)
    {
        return Application.GetRimString(key);
    }

    public string GetString(string key)
    {
        return Application.GetString(key);
    }

    public string GetString(string key, string placeholder, string substitution)
    {
        return Application.GetString(key, placeholder, substitution);
    }

    public string GetString(string key, Dictionary<string, string> substitutions)
    {
        return Application.GetString(key, substitutions);
    }
}
