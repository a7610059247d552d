/*
 * Entity for an approval note that may carry a Beschluss media document, plus the step that turns
 * a GenehmigungsvermerkModel into an entity. CreateOrUpateFromModel looks the note up by the
 * model's Id and refreshes it through Update, or builds a new one if none exists. It then replaces
 * the Beschluss through Media.CreateOrUpdateFromModel, or deletes the stored one with its
 * attachments when the model has none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using LibData.classes.zendeno;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models;
using LibData.zendeNo.DAO;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.Vorgang;

namespace LibData.zendeNo.DAO
{
    public class Genehmigungsvermerk
    {
        /// <summary>
        /// Id comes from the server model, since database generation is off.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }

        public string Doktyp { get; set; }
        public int? Idherkunft { get; set; }
        public int? Abweichend { get; set; }
        public int? Idgremium { get; set; }
        public int? Idkennung { get; set; }
        public int? Idbeschluss { get; set; }
        [ForeignKey("Idbeschluss")]
        public virtual Media Beschluss { get; set; }

        public Genehmigungsvermerk() { }
        public Genehmigungsvermerk(GenehmigungsvermerkModel model)
        {
            this.Id = model.Id;
            this.Doktyp = model.Doktyp;
            this.Idherkunft = model.Idherkunft;
            this.Abweichend = model.Abweichend;
            this.Idgremium = model.Idgremium;
            this.Idkennung = model.Idkennung;
        }

        /// <summary>
        /// Returns this so it can be chained after SingleOrDefault. Id and Beschluss are left
        /// unchanged.
        /// </summary>
        public Genehmigungsvermerk Update(GenehmigungsvermerkModel model)
        {
            this.Doktyp = model.Doktyp;
            this.Idherkunft = model.Idherkunft;
            this.Abweichend = model.Abweichend;
            this.Idgremium = model.Idgremium;
            this.Idkennung = model.Idkennung;

            return this;
        }

        public static Genehmigungsvermerk CreateOrUpateFromModel(RichDbContextBase db, GenehmigungsvermerkModel model, List<Media> mediasToDownload)
        {
            // A null model returns null and adds nothing to mediasToDownload.
            if (model == null) return null;

            // SingleOrDefault throws if more than one row has this Id. A missing row yields null,
            // so the null-conditional falls through to the constructor. A newly built entity is
            // returned without being added to db here.
            var result = db.Genehmigungsvermerke
                            .SingleOrDefault(g => g.Id == model.Id)?
                            .Update(model)
                        ??  new Genehmigungsvermerk(model);

            if (model.Beschluss != null)
            {
                result.Beschluss = Media.CreateOrUpdateFromModel(db, model.Beschluss, mediasToDownload);
                // The Beschluss media is appended on every call, whether it was just created or
                // already stored.
                mediasToDownload.Add(result.Beschluss);

            }
            else if (result.Beschluss != null)
            {
                // Attachments reached through MediaMedias are removed first. Then the link list is
                // cleared, the Beschluss media itself is removed, and the reference is nulled so
                // the note no longer points at a deleted row.
                db.Medias.RemoveRange(result.Beschluss.MediaMedias.Select(mm => mm.Anlage));
                result.Beschluss.MediaMedias.Clear();
                db.Medias.Remove(result.Beschluss);
                result.Beschluss = null;
            }

            return result;
        }
    }
}
