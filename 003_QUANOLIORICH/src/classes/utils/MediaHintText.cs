/*
 * Wraps one media item in a collection that lists the item followed by its attachments, titled
 * with the item's name, and builds a parenthesised hint string for it. Only media with Typ "D" and
 * Doktyp "T" get a hint. The hint is the localized "Vorlage" text plus the attachment text. When
 * the provider has the file module and the template has linked files, it also gets a count of
 * those files. All other media get an empty hint.
 */
using System.Collections.Generic;
using LibData.Data;
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using static QUANOLIO_RICH.classes.utils.LinguisticUtils;

namespace QUANOLIO_RICH.classes.utils {
    public class MediaHintText {
        public string HintText { get; private set; }
        public MediaCollection MediaCollection { get; private set; } = new MediaCollection();
        public MediaHintText(Media media, IStringsAdapter strings, IMediaProvider medias) {
            var ling = new LinguisticUtils(strings);
            MediaCollection.SelectedMedia = media;
            MediaCollection.Title = media.Name;
            MediaCollection.Medias.Add(media);
            // The selected item is added before its attachments, so it is always the first entry
            // in Medias.
            MediaCollection.Medias.AddRange(media.Anlagen);
            if (media.Typ == "D") {
                if (media.Doktyp == "T") {
                    var vorlage = strings.GetString("Vorlage") + ling.WithAttachmentsText(media);

                    var aktenString = string.Empty;
                    if (medias.HasModulAkte && media.Typ == "D" && media.Doktyp == "T") {
                        int anzahlAkten = medias.GetAktenForVorlagen(media).Count;
                        if (anzahlAkten > 0) {
                            // The count is formatted with the singular and plural words for file,
                            // feminine gender and nominative case, and the result replaces the %@
                            // placeholder in the AkteInDerFormat string.
                            aktenString = ", " + strings.GetString("AkteInDerFormat", new Dictionary<string, string> { { "%@", ling.FormatNumber(anzahlAkten, strings.GetString("File"), strings.GetString("Files"), Gender.FEMALE, LingCase.NOMINATIV) } });
                        }
                    }

                    // With a Vorlage text V and two linked files this yields "(V, <formatted file
                    // text>)"; with no files, or without the file module, it is just "(V)".
                    HintText = "(" + vorlage + aktenString + ")";
                } else HintText = string.Empty;
            } else HintText = string.Empty;
        }
    }
}
