/*
 * Entity for a chat message in a channel, optionally replying to another message through IdParent.
 * The model constructor and Update copy the server fields in from a MessageModel, and
 * ToMessageModel copies the same nine fields back out. Children reads the direct replies through a
 * separate no-tracking context on every access.
 */
using LibData.classes.zendeno;
using LibData.classes.Providers;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;
using RimHttpClient.Models.Chat;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace LibData.zendeNo.DAO
{
    public class Message
    {
        /// <summary>
        /// Id is taken from the server model; the database does not generate it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public int IdChannel { get; set; }
        public int? IdParent { get; set; }
        public int IdKoerperschaft { get; set; }
        public string Text { set; get; }
        public DateTime Erstellt { set; get; }
        public DateTime? Geaendert { set; get; }
        /// <summary>
        /// Channel.LastModifiedMessageDate uses this in place of Geaendert when it is the later of
        /// the two.
        /// </summary>
        public DateTime? Geloescht { set; get; }
        public bool System { set; get; }

        /// <summary>
        /// Returns only direct replies. Deeper replies need Children on each child, and every call
        /// opens a new context and runs a query.
        /// </summary>
        [NotMapped]
        public List<Message> Children
        {
            get
            {
              using(var db = RichDbContextProvider.CreateContext())
                {
                    return db.Messages.Where(m => m.IdParent == this.Id).AsNoTracking().ToList();
                }
            }
        }

        public Message()
        {

        }

        public Message(MessageModel message)
        {
            this.Id = message.Id;
            this.IdChannel = message.IdChannel;
            this.IdParent = message.IdParent;
            this.IdKoerperschaft = message.IdKoerperschaft;
            this.Text = message.Text;
            this.Erstellt = message.ErstelltAm;
            this.Geaendert = message.GeaendertAm;
            this.Geloescht = message.GeloeschtAm;
            this.System = message.System;
        }

        /// <summary>
        /// Overwrites every field except Id, so passing the model of a different message would
        /// change this row's content while keeping its key.
        /// </summary>
        public void Update(MessageModel message)
        {
            this.IdChannel = message.IdChannel;
            this.IdParent = message.IdParent;
            this.IdKoerperschaft = message.IdKoerperschaft;
            this.Text = message.Text;
            this.Erstellt = message.ErstelltAm;
            this.Geaendert = message.GeaendertAm;
            this.Geloescht = message.GeloeschtAm;
            this.System = message.System;
        }

        /// <summary>
        /// Builds a new model on each call. IdParent, GeloeschtAm and System are carried over, so
        /// replies and deletions survive the round trip.
        /// </summary>
        public MessageModel ToMessageModel()
        {
            return new MessageModel
            {
                Id = this.Id,
                IdChannel = this.IdChannel,
                IdKoerperschaft = this.IdKoerperschaft,
                IdParent = this.IdParent,
                ErstelltAm = this.Erstellt,
                GeaendertAm = this.Geaendert,
                GeloeschtAm = this.Geloescht,
                Text = this.Text,
                System = this.System
            };
        }
    }
}
