/*
 * Builds three menu sections, public, private and faction, from user settings whose names start
 * with "menu.". Each entry pairs the setting name without that text with the setting's value. A
 * section takes the entries whose name is in its fixed list, or whose name carries a node id after
 * "vorlagen/" or "formulare/" that falls within the section's range. A section's headline is the
 * value of its own menu setting, and an empty headline means the section is reported as absent.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QUANOLIO_RICH.Providers
{
    public partial class RimMenuProvider : IRimMenuProvider
    {
        private readonly IDbContextFactory<RichDbContextBase> dbFactory;
        private readonly IUserSettingsProvider userSettings;
        /// <summary>
        /// Fixed names for each section; dynamic entries are matched separately by node id.
        /// </summary>
        private readonly string[] publicFuctions = ["aemter", "gremien", "fraktionen", "personen", "recherche", "bak", "mitteilungsvorlagen"];
        private readonly string[] privateFuctions = ["abrechnung", "kennwort", "meinedaten", "neueinformationen", "formulare", "workflow"];
        private readonly string[] factionFuctions = ["fraktionsarbeit/administration", "fraktionsarbeit/gruppen", "fraktionsarbeit/standardtops"];

        public RimMenuProvider(IServiceProvider services)
        {
            dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
        }

        public string GetHeadlineFactionFunctions() => userSettings.ReadString("menu.fraktionsarbeit", "");
        public string GetHeadlinePrivateFunctions() => userSettings.ReadString("menu.persoenlichesmenue", "");
        public string GetHeadlinePublicFunctions() => userSettings.ReadString("menu.index", "");

        public List<Tuple<string, string>> GetFactionFunctions() => GetFunctions(3000, 4000, this.factionFuctions);
        public List<Tuple<string, string>> GetPrivateFunctions() => GetFunctions(2000, 3000, this.privateFuctions);
        public List<Tuple<string, string>> GetPublicFunctions() => GetFunctions(0, 2000, this.publicFuctions);

        /// <summary>
        /// Example: "vorlagen/2500/x" has node id 2500. That falls in [2000, 3000), so the entry
        /// lands in the private section. The three ranges touch without overlapping.
        /// </summary>
        private List<Tuple<string, string>> GetFunctions(int minNodeId, int maxNodeId, string[] functions) => GetMenuItems().Where((t) =>
        {
            if (functions.Contains(t.Item1))
            {
                return true;
            }
            var matches = DynamicMenuRegex().Matches(t.Item1);
            // Entries without a node id, such as another section's fixed names, are dropped here.
            if (matches.Count == 0 || matches[0].Groups.Count < 2 || matches[0].Groups[2].Captures.Count == 0)
                return false;

            // int.Parse throws on a digit run too large for an int, for example eleven digits.
            var nodeID = int.Parse(matches[0].Groups[2].Captures[0].Value);
            return nodeID < maxNodeId && nodeID >= minNodeId;
        }).ToList();

        public bool HasFactionFunctions() => GetHeadlineFactionFunctions() != string.Empty;
        public bool HasPrivateFunctions() => GetHeadlinePrivateFunctions() != string.Empty;
        public bool HasPublicFunctions() => GetHeadlinePublicFunctions() != string.Empty;

        private List<Tuple<string, string>> GetMenuItems()
        {
            using var context = dbFactory.CreateDbContext();
            // Replace removes every "menu." in the name, not only the leading one. A fresh context
            // per call means each section reads the table anew.
            return [.. context.UserSettings.AsNoTracking().Where(u => u.Name.StartsWith("menu.")).Select(u => new Tuple<string, string>(u.Name.Replace("menu.", ""), u.Value))];
        }

        /// <summary>
        /// Group 1 is the kind and group 2 the numeric node id; the pattern is unanchored, so the
        /// match need not start at the beginning of the name.
        /// </summary>
        [GeneratedRegex("(vorlagen|formulare)/(\\d+)/.*")]
        private static partial Regex DynamicMenuRegex();
    }
}
