/*
 * Local database row for an approval note with an optional decision document.
 * CreateOrUpateFromModel finds or creates the row, copies the model into it, and then keeps the
 * attached decision media in step with the model.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.Vorgang;
using QUANOLIO_RICH.Database;

namespace QUANOLIO_RICH.Models.dao;

public class Genehmigungsvermerk
{
    public Genehmigungsvermerk() { }

    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }
    public string? Doktyp { get; set; }
    public int? Idherkunft { get; set; }
    public int? Abweichend { get; set; }
    public int? Idgremium { get; set; }
    public int? Idkennung { get; set; }
    public int? Idbeschluss { get; set; }
    [ForeignKey("Idbeschluss")] public virtual Media? Beschluss { get; set; }

    public static Genehmigungsvermerk CreateFromModel(GenehmigungsvermerkModel model)
    {
        return new Genehmigungsvermerk
        {
            Id = model.Id,
            Doktyp = model.Doktyp,
            Idherkunft = model.Idherkunft,
            Abweichend = model.Abweichend,
            Idgremium = model.Idgremium,
            Idkennung = model.Idkennung
        };
    }

    /// <summary>
    /// Returns this so it can be chained in the lookup expression in CreateOrUpateFromModel.
    /// </summary>
    public Genehmigungsvermerk Update(GenehmigungsvermerkModel model)
    {
        Doktyp = model.Doktyp;
        Idherkunft = model.Idherkunft;
        Abweichend = model.Abweichend;
        Idgremium = model.Idgremium;
        Idkennung = model.Idkennung;
        return this;
    }

    public static Genehmigungsvermerk CreateOrUpateFromModel(RichDbContextBase db, GenehmigungsvermerkModel model, List<Media> mediasToDownload)
    {
        // Updates the existing row with the same Id, or builds a new one when none exists;
        // SingleOrDefault throws if several rows share the Id.
        var vermerk = db.Genehmigungsvermerke.SingleOrDefault(g => g.Id == model.Id)?.Update(model) ?? CreateFromModel(model);
        if (model.Beschluss != null)
        {
            // The decision is created or refreshed through Media and also queued in
            // mediasToDownload, so the caller can fetch its content.
            vermerk.Beschluss = Media.CreateOrUpdateFromModel(db, model.Beschluss, mediasToDownload);
            mediasToDownload.Add(vermerk.Beschluss);
        }
        else if (vermerk.Beschluss != null)
        {
            // When the model no longer has a decision, its attachments are removed first and then
            // the decision itself, and the reference is cleared.
            db.Medias.RemoveRange(vermerk.Beschluss.Anlagen);
            vermerk.Beschluss.Anlagen.Clear();
            db.Medias.Remove(vermerk.Beschluss);
            vermerk.Beschluss = null;
        }
        return vermerk;
    }
}
