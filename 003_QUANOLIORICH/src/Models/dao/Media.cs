/*
 * Maps document records from two API shapes into a stored entity, then finds, refreshes or creates
 * such entries together with their ordered attachments. CreateOrUpdateFromModel and
 * CreateOrForceUpdateFromModel look an entry up in db.Medias by Id and Typ. On a hit they call
 * Update, and on a miss they call CreateMediaFromModel. They then rebuild Anlagen from the model's
 * attachment list in the same way. Both add entries whose file needs fetching to the caller's
 * list: the first only when forced or newer, the second every time. Update clears ForceUpdate, so
 * the freshness check has to read it first.
 */
using System.ComponentModel.DataAnnotations;
using RimHttpClient.Models;
using RimHttpClient.Models.Frakte;
using QUANOLIO_RICH.Database;

namespace QUANOLIO_RICH.Models.dao;

public class Media
{
    /// <summary>
    /// Database key of its own; Id and Typ identify the record on the remote side, and the lookups
    /// match on those.
    /// </summary>
    [Key] public int MediaId { get; set; }

    /// <summary>
    /// Set to -1 when the model has none; a negative Id makes the lookups also match on Idherkunft.
    /// </summary>
    public int Id { get; set; }
    public int Idherkunft { get; set; }
    public int? Idkennung { get; set; }
    public bool PdfPasswordProtection { get; set; }

    public long Dateigroesse { get; set; }

    public bool Existiert { get; set; }
    public int? AnlageBeschluss { get; set; }
    public DateTime Exportiert { get; set; }
    public DateTime? Aktualisiert { get; set; }
    /// <summary>
    /// When true, CreateOrUpdateFromModel queues the entry for download regardless of timestamps;
    /// both Update overloads set it back to false.
    /// </summary>
    public bool ForceUpdate { get; set; }

    /// <summary>
    /// Parent sort value times 1000 plus the position in the parent's attachment list, as computed
    /// in CreateMediaFromModel.
    /// </summary>
    public long? Sortierung { get; set; }
    public int IdBesitzer { get; set; }

    public int TypHerkunft { get; set; }
    public bool Papierkorb { get; set; }

    /// <summary>
    /// Update(MediaModel) sets this back to false after copying new values.
    /// </summary>
    public bool Volltexterstellt { get; set; }

    public string Typ { get; set; } = string.Empty;
    public string Doktyp { get; set; } = string.Empty;
    public string Doktypzusatz { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Kurzname { get; set; } = string.Empty;
    public string Betreff { get; set; } = string.Empty;
    public string Nummer { get; set; } = string.Empty;
    public string Dateiname { get; set; } = string.Empty;
    public string Topnr { get; set; } = string.Empty;
    public string Link { get; set; } = string.Empty;
    public string Linktype { get; set; } = string.Empty;

    public virtual List<Koerperschaft> Koerperschaften { get; set; } = [];
    public virtual List<Media> Anlagen { get; set; } = [];


    public Dictionary<string, string> Parameters { get; set; } = new();

    /// <summary>
    /// Turns the model's key/value list into a dictionary. A null list gives an empty dictionary,
    /// and a repeated key makes ToDictionary throw.
    /// </summary>
    private static Dictionary<string, string> DeserialiseParameters(List<KeyValueModel>? parameters)
    {
        return parameters?.ToDictionary(k => k.Key, k => k.Value) ?? new Dictionary<string, string>();
    }

    /// <summary>
    /// Copies a MediaModel into a new, unsaved entry, with empty strings for missing text and -1
    /// for a missing Id or Idherkunft. Sortierung becomes model.Sortierung * 1000 + sortierung. For
    /// example, parent value 3 and position 2 give 3002, so positions 0 to 999 stay inside the
    /// block of 1000 for that value.
    /// </summary>
    public static Media CreateMediaFromModel(MediaModel model, long sortierung = 0L)
    {
        return new Media
        {
            Typ = model.Typ ?? string.Empty,
            Id = model.Id ?? -1,
            Idkennung = model.Idkennung,
            Idherkunft = model.Idherkunft ?? -1,
            Doktyp = model.Doktyp ?? string.Empty,
            Doktypzusatz = model.Doktypzusatz ?? string.Empty,
            Name = model.Name ?? string.Empty,
            Kurzname = model.Kurzname ?? string.Empty,
            Betreff = model.Betreff ?? string.Empty,
            Nummer = model.Nummer ?? string.Empty,
            Dateiname = model.Dateiname ?? string.Empty,
            Existiert = model.Existiert,
            AnlageBeschluss = model.Anlagebeschluss,
            Exportiert = model.Exportiert,
            Aktualisiert = model.Aktualisiert,
            Sortierung = model.Sortierung * 1000 + sortierung,
            PdfPasswordProtection = model.PdfPasswordProtection,
            Link = model.Link ?? string.Empty,
            Linktype = model.Linktype ?? string.Empty,
            Parameters = DeserialiseParameters(model.Parameter)
        };
    }

    /// <summary>
    /// Builds an entry for a file record. Typ is fixed to RIM and Doktyp to AK, and Bezeichnung
    /// fills Name, Betreff and Dateiname. Aktualisiert falls back to Erstelltam, and Papierkorb is
    /// true only for the value 1.
    /// </summary>
    public static Media CreateMediaFromModel(GetAktenModel model)
    {
        return new Media
        {
            Id = model.Id,
            Idherkunft = model.Idherkunft,
            TypHerkunft = model.Typherkunft,
            IdBesitzer = model.Idbesitzer,
            Typ = "RIM",
            Doktyp = "AK",
            Name = model.Bezeichnung,
            Betreff = model.Bezeichnung,
            Dateiname = model.Bezeichnung,
            Existiert = true,
            Dateigroesse = model.Dateigroesse,
            Exportiert = model.Erstelltam,
            Aktualisiert = model.Geaendertam ?? model.Erstelltam,
            Papierkorb = model.Papierkorb == 1
        };
    }


    /// <summary>
    /// Overwrites the copied fields but keeps Id and Typ, which the lookups match on, so the entry
    /// stays findable under the same key.
    /// </summary>
    public void Update(MediaModel model, long sortierung = 0L)
    {
        Idkennung = model.Idkennung;
        Idherkunft = model.Idherkunft ?? -1;
        Doktyp = model.Doktyp ?? string.Empty;
        Doktypzusatz = model.Doktypzusatz ?? string.Empty;
        Name = model.Name ?? string.Empty;
        Kurzname = model.Kurzname ?? string.Empty;
        Betreff = model.Betreff ?? string.Empty;
        Nummer = model.Nummer ?? string.Empty;
        Dateiname = model.Dateiname ?? string.Empty;
        Existiert = model.Existiert;
        Exportiert = model.Exportiert;
        AnlageBeschluss = model.Anlagebeschluss;
        Aktualisiert = model.Aktualisiert;
        Sortierung = model.Sortierung * 1000 + sortierung;
        PdfPasswordProtection = model.PdfPasswordProtection;
        Link = model.Link ?? string.Empty;
        Linktype = model.Linktype ?? string.Empty;
        Parameters = DeserialiseParameters(model.Parameter);

        // Both flags are reset after the copy; CreateOrUpdateFromModel therefore reads ForceUpdate
        // before calling this method.
        Volltexterstellt = false;
        ForceUpdate = false;
    }

    /// <summary>
    /// Refreshes from a file record using the same rules as the GetAktenModel factory; Id, Typ,
    /// Doktyp and Volltexterstellt stay unchanged.
    /// </summary>
    public void Update(GetAktenModel model)
    {
        Idherkunft = model.Idherkunft;
        IdBesitzer = model.Idbesitzer;
        TypHerkunft = model.Typherkunft;
        Name = model.Bezeichnung;
        Betreff = model.Bezeichnung;
        Dateiname = model.Bezeichnung;
        Existiert = true;
        Dateigroesse = model.Dateigroesse;
        Exportiert = model.Erstelltam;
        Aktualisiert = model.Geaendertam ?? model.Erstelltam;
        Papierkorb = model.Papierkorb == 1;
        ForceUpdate = false;
    }

    /// <summary>
    /// Returns the matching stored entry updated in place, or a new one that is not added to
    /// db.Medias here. If more than one stored entry matches, SingleOrDefault throws. A null
    /// mediasToDownload means nothing is collected.
    /// </summary>
    public static Media CreateOrUpdateFromModel(RichDbContextBase db, MediaModel model,
        List<Media>? mediasToDownload = null)
    {
        var media = db.Medias
            .SingleOrDefault(m => m.Id == model.Id && m.Typ == model.Typ &&
                                  (model.Id >= 0 || m.Idherkunft == model.Idherkunft));

        if (media != null)
        {
            // Queues the entry when it is forced, or when the stored time (Aktualisiert, else
            // Exportiert) is earlier than the model's. For example, stored 10:00 and incoming
            // 11:00 queue it, while equal times do not. This check must run before Update
            // overwrites both values.
            if (media.ForceUpdate || (media.Aktualisiert ?? media.Exportiert) < model.Aktualisiert)
                mediasToDownload?.Add(media);

            media.Update(model);

            // Attachments are rebuilt from the model's list below, so any absent from it leave
            // this relationship; a null Anlagen list leaves the entry with none.
            media.Anlagen.Clear();
        }
        else
        {
            media = CreateMediaFromModel(model);
            // A new entry has no file yet, so it is always queued.
            mediasToDownload?.Add(media);
        }

        if (model.Anlagen != null)
        {
            // Position in the model's list, used as the sort offset when a new attachment is
            // created.
            var sortierung = 0;
            foreach (var anlageModel in model.Anlagen)
            {
                var anlageMedia = db.Medias
                    .SingleOrDefault(m => m.Id == anlageModel.Id && m.Typ == anlageModel.Typ &&
                                          (anlageModel.Id >= 0 || m.Idherkunft == anlageModel.Idherkunft));
                if (anlageMedia != null)
                {
                    if (anlageMedia.ForceUpdate ||
                        (anlageMedia.Aktualisiert ?? anlageMedia.Exportiert) < anlageModel.Aktualisiert)
                        mediasToDownload?.Add(anlageMedia);

                    anlageMedia.Update(anlageModel);
                }
                else
                {
                    anlageMedia = CreateMediaFromModel(anlageModel, sortierung);
                    mediasToDownload?.Add(anlageMedia);
                }

                // Added in model order after the earlier Clear, so the relationship mirrors the
                // incoming list.
                media.Anlagen.Add(anlageMedia);
                sortierung++;
            }
        }

        return media;
    }

    /// <summary>
    /// Does the same lookup and attachment rebuild as CreateOrUpdateFromModel. Here, though, every
    /// parent and attachment goes into mediasToDownload with no timestamp or ForceUpdate check, so
    /// the list is required.
    /// </summary>
    public static Media CreateOrForceUpdateFromModel(RichDbContextBase db, MediaModel model,
        List<Media> mediasToDownload)
    {
        var media = db.Medias
            .SingleOrDefault(m => m.Id == model.Id && m.Typ == model.Typ
                                                   && (model.Id >= 0 || m.Idherkunft == model.Idherkunft));

        if (media != null)
        {
            media.Update(model);

            media.Anlagen.Clear();
            mediasToDownload.Add(media);
        }
        else
        {
            media = CreateMediaFromModel(model);
            mediasToDownload.Add(media);
        }

        // Anlagen
        if (model.Anlagen != null)
        {
            var sortierung = 0;
            foreach (var anlageModel in model.Anlagen)
            {
                var anlageMedia = db.Medias
                    .SingleOrDefault(m => m.Id == anlageModel.Id && m.Typ == anlageModel.Typ
                                                                 && (anlageModel.Id >= 0 ||
                                                                     m.Idherkunft == anlageModel.Idherkunft));
                if (anlageMedia != null)
                {
                    anlageMedia.Update(anlageModel);
                    mediasToDownload.Add(anlageMedia);
                }
                else
                {
                    anlageMedia = CreateMediaFromModel(anlageModel, sortierung);
                    mediasToDownload.Add(anlageMedia);
                }

                media.Anlagen.Add(anlageMedia);
                sortierung++;
            }
        }

        return media;
    }

    /// <summary>
    /// Creates an unsaved entry with Typ B and the given title as Name; every other field keeps its
    /// default, so Id is 0.
    /// </summary>
    public static Media CreateBookmark(string title = "")
    {
        return new Media
        {
            Typ = "B",
            Name = title
        };
    }
}
