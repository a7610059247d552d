/*
 * Looks up display strings by key. The Rim variants try the RimProperties table first; otherwise
 * the WPF application's resources are used. Lookup errors are logged and turned into an empty
 * string or false, so callers get a value instead of an exception. GetString can also replace
 * placeholder text in the result.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using QUANOLIO_RICH.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace QUANOLIO_RICH.Providers
{
    public class StringsProvider : IStringsProvider
    {
        private readonly ILogger logger;
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;

        public StringsProvider(IServiceProvider services)
        {
            logger = services.GetRequiredService<ILogger>();
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        }

        public bool GetRimBool(string key)
        {
            try
            {
                // Also covers a missing key: GetRimString then returns an empty string or null,
                // which bool.Parse rejects, so the result is false with a warning.
                return bool.Parse(GetRimString(key));
            }
            catch
            {
                logger.Warning(key + " konnte nicht als Boolean geparst werden");
                return false;
            }
        }

        public string GetRimString(string key)
        {
            try
            {
                using (var context = dbFactory.CreateDbContext())
                {
                    var property = context.RimProperties.SingleOrDefault(r => r.Key == key);
                    if (property != null)
                        return property.Value;
                }
                // A missing resource yields null. A resource that isn't a string throws
                // InvalidCastException, which is caught below.
                return (string)Application.Current.Resources[key];
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim laden des Strings mit dem Key " + key);
                return string.Empty;
            }
        }

        public string GetRimString(string key, Dictionary<string, string>? properties)
        {
            // Values from the dictionary win over resources, and this overload never reads the
            // database. When properties is null the comparison is false, so resources are used.
            if (properties?.TryGetValue(key, out var result) == true)
                return result;
            return GetString(key);
        }

        public string GetString(string key)
        {
            try
            {
                return (string)Application.Current.Resources[key];
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim laden des Strings mit dem Key " + key);
                return string.Empty;
            }
        }

        public string GetString(string key, string placeholder, string substitution) => GetString(key, new Dictionary<string, string> { { placeholder, substitution } });

        public string GetString(string key, Dictionary<string, string> substitutions)
        {
            var text = GetString(key);
            // Replacements run in dictionary order, so text inserted by one substitution can be
            // replaced again by a later one.
            if (substitutions != null)
                foreach (var s in substitutions)
                    text = text.Replace(s.Key, s.Value);
            return text;
        }
    }
}
