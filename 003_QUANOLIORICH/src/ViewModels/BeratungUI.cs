using LibData.Data;
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.utils;
using System.Linq;

namespace QUANOLIO_RICH.ViewModels
{
    /// <summary>
    /// Wraps a Beratung for display. When the Beratung has no resolution, or one with neither its
    /// own document nor attachments, Beschluss and Hint stay null.
    /// </summary>
    public class BeratungUI
    {

        private readonly IStringsAdapter Strings;
        private readonly Beratung Beratung;

        public string Termin => Beratung.Termin.ToString("dd.MM.yyyy HH:mm");
        public int? Idtermin => Beratung.Idtermin;

        public MediaCollection Beschluss { get; private set; }
        public string Hint { get; private set; }

        public string Gremium => Beratung.Gremium;
        public string Abstimmung => Beratung.Abstimmung;

        public BeratungUI(Beratung beratung, IStringsAdapter strings)
        {
            Strings = strings;
            Beratung = beratung;
            Media beschluss = Beratung.Beschluss;
            if (beschluss == null) return;
            // A resolution with Id 0 or below and no attachments has nothing to show, so no
            // collection is built.
            if (beschluss.Id > 0 || beschluss.Anlagen.Count > 0)
            {
                Beschluss = new MediaCollection()
                {
                    Title = beschluss.Name
                };
                // A negative Id means only the attachments are listed, and the first one opens by
                // default.
                if (beschluss.Id < 0)
                {
                    Beschluss.SelectedMedia = beschluss.Anlagen.FirstOrDefault();
                    Beschluss.Medias.AddRange(beschluss.Anlagen);
                }
                else
                {
                    // The resolution document leads the list and is selected, with its attachments
                    // after it.
                    Beschluss.SelectedMedia = beschluss;
                    Beschluss.Medias.Add(beschluss);
                    Beschluss.Medias.AddRange(beschluss.Anlagen);
                }
                LinguisticUtils lu = new(Strings);
                Hint = "(" + Strings.GetString("Beschlusstext") + lu.WithAttachmentsText(beschluss) + ")";
            }
        }

    }
}
