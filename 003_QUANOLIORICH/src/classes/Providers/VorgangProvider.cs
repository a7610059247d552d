/*
 * Builds a display name for a Vorgang, using the injected strings adapter to look up status text
 * by key.
 */
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.classes.Adapters;
using LibData.zendeNo;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.classes.utils;

namespace QUANOLIO_RICH.classes.Providers
{
    public class VorgangProvider : IVorgangProvider
    {
        private readonly IStringsAdapter Strings;
        public VorgangProvider(IStringsAdapter strings)
        {
            Strings = strings;
        }
        /// <summary>
        /// With a Vorlage, returns the Vorlage's Nummer, a space, and the "oeff" status text when
        /// Idkennung is 0 or the "noeff" text otherwise. Without a Vorlage, returns the Vorgang's
        /// own Nummer.
        /// </summary>
        public string GetVorgangName(Vorgang vorgang)
        {
            if (vorgang.Vorlage != null)
            {
                var media = vorgang.Vorlage;
                var statusText = media.Idkennung == 0 ? Strings.GetRimString("dokumente.status.oeff") : Strings.GetRimString("dokumente.status.noeff");
                return media.Nummer + " " + statusText;
            }
            return vorgang.Nummer;
        }
    }
}
