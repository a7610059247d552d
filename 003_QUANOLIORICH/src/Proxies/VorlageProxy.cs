/*
 * Exposes a Media template's name and subject, and builds a bracketed hint from localized template
 * wording, an attachments phrase and, when files exist, a file count. The providers are resolved
 * once at construction, and HintText asks them again on every read.
 */
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUANOLIO_RICH.Proxies
{
    public class VorlageProxy
    {
        private readonly IStringsProvider strings;
        private readonly IAkteProvider akteProvider;

        public Media Vorlage { get; }

        public VorlageProxy(IServiceProvider services, Media vorlage)
        {
            this.Vorlage = vorlage;
            this.strings = services.GetRequiredService<IStringsProvider>();
            this.akteProvider = services.GetRequiredService<IAkteProvider>();
        }

        public string Name => Vorlage.Name;

        public string Betreff => Vorlage.Betreff;

        public string HintText
        {
            get
            {
                var ling = new LinguisticUtils(strings);
                var vorlageText = strings.GetString("Vorlage")
                    + ling.WithAttachmentsText(Vorlage);

                var akteText = string.Empty;
                // Files are counted by the template's Idherkunft. With a count of 0, no file part
                // is added and the hint is just the template text in brackets.
                var aktenCount = akteProvider.GetVorgangAktenCount(Vorlage.Idherkunft);
                if (aktenCount > 0)
                {
                    // The counted noun phrase is passed as the value for the "%@" key of the
                    // format string.
                    akteText = ", " + strings.GetString("AkteInDerFormat", new Dictionary<string, string> {
                        { "%@", ling.FormatNumber(aktenCount, strings.GetString("File"), strings.GetString("Files"), Gender.FEMALE, LingCase.NOMINATIV)}
                    });
                }

                return $"({vorlageText}{akteText})";
            }
        }
    }
}
