using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Utils;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Wraps a Beratung for display. When the Beratung has no resolution, or one with neither its
    /// own document nor attachments, Beschluss and Hint stay null. The resolution opens through
    /// the BeschlussComposer, which lists the document (when Id &gt; 0) before its attachments.
    /// </summary>
    public class BeratungUI
    {

        private readonly IStringsProvider Strings;
        private readonly Beratung Beratung;

        public string Termin => Beratung.Termin.ToString("dd.MM.yyyy HH:mm");
        public int? Idtermin => Beratung.Idtermin;

        public Media? Beschluss { get; private set; }
        public string? Hint { get; private set; }

        public string? Gremium => Beratung.Gremium;
        public string Abstimmung => Beratung.Abstimmung;

        public BeratungUI(Beratung beratung, IStringsProvider strings)
        {
            Strings = strings;
            Beratung = beratung;
            Media? beschluss = Beratung.Beschluss;
            if (beschluss == null) return;
            // A resolution with Id 0 or below and no attachments has nothing to show, so
            // Beschluss stays null.
            if (beschluss.Id > 0 || beschluss.Anlagen.Count > 0)
            {
                Beschluss = beschluss;
                LinguisticUtils lu = new(Strings);
                Hint = "(" + Strings.GetString("Beschlusstext") + lu.WithAttachmentsText(beschluss) + ")";
            }
        }

    }
}
