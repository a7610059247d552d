/*
 * Stores a chat message under the Id the server assigns rather than one generated by the database,
 * and converts it to and from MessageModel. CreateFromModel and Update copy the same fields,
 * storing a null text as an empty string. ToMessageModel copies them back.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.Chat;

namespace QUANOLIO_RICH.Models.dao;

public class Message
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int Id { get; set; }

    public int IdChannel { get; set; }
    
    /// <summary>
    /// Copied as is from the model; null when the message has no parent.
    /// </summary>
    public int? IdParent { get; set; }
    public int IdKoerperschaft { get; set; }

    public DateTime Erstellt { get; set; }

    public DateTime? Geaendert { get; set; }

    public DateTime? Geloescht { get; set; }

    public bool System { get; set; }

    public string Text { get; set; } = string.Empty;

    public static Message CreateFromModel(MessageModel message)
    {
        return new Message
        {
            Id = message.Id,
            IdChannel = message.IdChannel,
            IdParent = message.IdParent,
            IdKoerperschaft = message.IdKoerperschaft,
            Text = message.Text ?? string.Empty,
            Erstellt = message.ErstelltAm,
            Geaendert = message.GeaendertAm,
            Geloescht = message.GeloeschtAm,
            System = message.System
        };
    }

    /// <summary>
    /// Copies every field except Id, which identifies the row, so an update never moves a message
    /// to a different key.
    /// </summary>
    public void Update(MessageModel message)
    {
        IdChannel = message.IdChannel;
        IdParent = message.IdParent;
        IdKoerperschaft = message.IdKoerperschaft;
        Text = message.Text ?? string.Empty;
        Erstellt = message.ErstelltAm;
        Geaendert = message.GeaendertAm;
        Geloescht = message.GeloeschtAm;
        System = message.System;
    }

    /// <summary>
    /// Text goes back as stored, so a message that arrived with null text is returned with an empty
    /// string.
    /// </summary>
    public MessageModel ToMessageModel() =>
        new()
        {
            Id = Id,
            IdChannel = IdChannel,
            IdKoerperschaft = IdKoerperschaft,
            IdParent = IdParent,
            ErstelltAm = Erstellt,
            GeaendertAm = Geaendert,
            GeloeschtAm = Geloescht,
            Text = Text,
            System = System
        };
}
