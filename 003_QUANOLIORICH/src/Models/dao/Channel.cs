/*
 * Local database row for a chat channel tied to an origin item by type and id, with an optional
 * system group and a list of bodies. A channel comes either from a server model, keeping the
 * server's id and timestamps, or from Create for a new local channel. Update refreshes an existing
 * row from a later server model.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RimHttpClient.Models.Chat;

namespace QUANOLIO_RICH.Models.dao;

public class Channel
{
    /// <summary>
    /// Taken from the server, because the database does not generate it.
    /// </summary>
    [Key] [DatabaseGenerated(DatabaseGeneratedOption.None)] public int Id { get; set; }
    public int TypHerkunft { get; set; }
    public int IdHerkunft { get; set; }
    public string Name { get; set; } = string.Empty;
    public int? IdSystemgroup { get; set; }
    [ForeignKey("IdSystemgroup")] public virtual Systemgroup? Systemgroup { get; set; }
    /// <summary>
    /// None of the methods here fill this list, so the caller must add members separately.
    /// </summary>
    public virtual List<Koerperschaft> Koerperschaften { get; set; } = [];
    public int? IdBesitzer { get; set; }
    public DateTime Erstellt { get; set; }
    public DateTime? Geaendert { get; set; }

    public static Channel CreateFromModel(ChannelModel channelModel)
    {
        return new Channel
        {
            Id = channelModel.Id,
            Name = channelModel.Name ?? string.Empty,
            TypHerkunft = channelModel.TypHerkunft,
            IdHerkunft = channelModel.IdHerkunft,
            IdSystemgroup = channelModel.IdSystemgroup,
            IdBesitzer = channelModel.IdBesitzer,
            Erstellt = channelModel.ErstelltAm,
            Geaendert = channelModel.GeaendertAm
        };
    }

    /// <summary>
    /// Id stays 0, Erstellt stays at the default DateTime value and Geaendert stays null, since
    /// only name, origin, owner and group are set here.
    /// </summary>
    public static Channel Create(string name, int typHerkunft, int idHerkunft, int idBesitzer, int idSystemgroup)
    {
        return new Channel
        {
            Name = name,
            TypHerkunft = typHerkunft,
            IdHerkunft = idHerkunft,
            IdBesitzer = idBesitzer,
            IdSystemgroup = idSystemgroup
        };
    }

    /// <summary>
    /// Copies every field except Id, turning a null name into an empty string; Koerperschaften are
    /// left untouched.
    /// </summary>
    public void Update(ChannelModel channelModel)
    {
        Name = channelModel.Name ?? string.Empty;
        TypHerkunft = channelModel.TypHerkunft;
        IdHerkunft = channelModel.IdHerkunft;
        IdSystemgroup = channelModel.IdSystemgroup;
        IdBesitzer = channelModel.IdBesitzer;
        Erstellt = channelModel.ErstelltAm;
        Geaendert = channelModel.GeaendertAm;
    }
}
