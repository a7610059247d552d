/*
 * Reads meeting records from the database and marks their media for a forced update, using a new
 * context from the factory for each call. GetTermine loads meetings with their agenda items and
 * proposals, newest first. GetFilteredTermine takes a date limit and per-type filter lists from
 * the settings and applies them to GetTermine's result. LockFactionTo sends a lock state through
 * the HTTP client and turns any refused or failed call into a ToLockFailedException. ResetTermin
 * gathers every media item reachable from a meeting and its agenda items, then sets ForceUpdate on
 * the stored rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers;

public class TermineProvider : ITermineProvider
{
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly IStringsProvider strings;
    private readonly IRimHttpClient rimHttpClient;
    private readonly IVorgangProvider vorgangProvider;
    private readonly ZendeNoSettingsProvider settings;
    private readonly IGremienProvider gremienProvider;
    private readonly IFraktionProvider fraktionProvider;

    public TermineProvider(IServiceProvider services)
    {
        this.dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        this.strings = services.GetRequiredService<IStringsProvider>();
        this.rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        this.vorgangProvider = services.GetRequiredService<IVorgangProvider>();
        this.settings = services.GetRequiredService<ZendeNoSettingsProvider>();
        this.gremienProvider = services.GetRequiredService<IGremienProvider>();
        this.fraktionProvider = services.GetRequiredService<IFraktionProvider>();
    }

    public Termin GetTermin(int id)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        // Single throws when no meeting has this id. The graph is loaded untracked, so changes
        // made to it are never saved. Decisions are reached through the approval notes, and both
        // decisions and proposals bring their attachments.
        return db.Termine
            .Include(t => t.Einladungen)
            .Include(t => t.Niederschriften)
            .Include(t => t.Anlagen)
            .Include(t => t.Genehmigungsvermerke)
            .ThenInclude(g => g.Beschluss)
            .ThenInclude(m => m!.Anlagen)
            .Include(t => t.Vorlagen)
            .ThenInclude(m => m.Anlagen)
            .AsNoTracking()
            .Single(t => t.Id == id);
    }

    public List<Termin> GetTermine(DateTime? dateTill = null)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();

        // The limit is exclusive, and a null limit returns every meeting.
        return db.Termine
            .Include(t => t.Tops)
            .Include(t => t.Vorlagen)
            .Where(t => dateTill == null || t.Beginn < dateTill)
            .AsNoTracking()
            .OrderByDescending(t => t.Beginn)
            .ToList();
    }

    public List<Termin> GetFilteredTermine()
    {
        // A negative number of weeks means no upper limit.
        int weeks = this.settings.GetInt(RichSettingKey.TermineWochenVoraus);
        // For example, a setting of 2 gives midnight of today plus 14 days, so meetings starting
        // on that day or later are left out.
        DateTime? dateTill = weeks < 0 ? null : DateTime.Today.AddDays(weeks * 7);

        // With "only own" set, committee (type 1) and faction (type 2) meetings show only when
        // the committee or faction is one's own, and their switched-off lists do not count.
        bool nurEigene = this.settings.GetBoolean(RichSettingKey.TermineFilterNurEigene);
        List<int> gremien = nurEigene
            ? this.gremienProvider.GetGremienWithTermine(dateTill).Where(g => g.Eigenes).Select(g => g.Id).ToList()
            : ReadSwitchedOff(RichSettingKey.TermineFilterGremium);
        List<int> fraktionen = nurEigene
            ? this.fraktionProvider.GetFraktionenWithTermine(dateTill).Where(f => f.Eigene).Select(f => f.Id).ToList()
            : ReadSwitchedOff(RichSettingKey.TermineFilterFraktionen);
        List<int> sonstige = ReadSwitchedOff(RichSettingKey.TermineFilterSonstige);

        // The comparison flips with the mode. With nurEigene false and switched-off committees
        // [5], a type-1 meeting for committee 5 gives true == false and is dropped, while one with
        // no committee maps to -1 and is kept. With nurEigene true and own committees [5], only
        // committee 5 is kept.
        return GetTermine(dateTill).Where(t => t.Idtermintyp switch
        {
            1 => gremien.Contains(t.Idgremium ?? -1) == nurEigene,
            2 => fraktionen.Contains(t.Idfraktion ?? -1) == nurEigene,
            8 or 9 => !sonstige.Contains(t.Idtermintyp),
            _ => true
        }).ToList();
    }

    /// <summary>
    /// A filter setting holds the switched-off ids as a JSON list; the default (empty) or an
    /// unreadable value switches nothing off, as in the filter dialog.
    /// </summary>
    private List<int> ReadSwitchedOff(RichSettingKey key)
    {
        try
        {
            return JsonConvert.DeserializeObject<List<int>>(this.settings.GetValue(key)) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    public bool HasTermin(int idTermin)
    {
        using RichDbContextBase db = this.dbFactory.CreateDbContext();
        
        // Any is run as an existence query, so no meeting is loaded.
        return db.Termine.Any(t => t.Id == idTermin);
    }

    public List<Tuple<int, string>> GetSonstigeTerminTypen(DateTime? dateTill = null)
    {
        using RichDbContextBase database = this.dbFactory.CreateDbContext();

        // This returns at most two entries, one per type 8 or 9 present before the date limit.
        // AsEnumerable runs the name lookup in memory after Distinct. Type 9 gets the
        // "LocalAttachmentsExterne" string and type 8 gets "LocalAttachmentsInterne".
        return database.Termine
            .AsNoTracking()
            .Where(t => new[] { 8, 9 }.Contains(t.Idtermintyp))
            .Where(t => dateTill == null || t.Beginn < dateTill)
            .Select(t => t.Idtermintyp)
            .Distinct()
            .AsEnumerable()
            .Select(i => new Tuple<int, string>(i, i == 9 ? this.strings.GetString("LocalAttachmentsExterne") : this.strings.GetString("LocalAttachmentsInterne")))
            .ToList();
    }

    public async Task LockFactionTo(int idTermin, bool lockStatus)
    {
        ResponseModel result;
        try
        {
            result = await this.rimHttpClient.SetTo(lockStatus, idTermin);
        }
        catch (RimException e)
        {
            // A RimException is judged by its response code like a normal reply.
            result = e.ResponseModel ?? new ResponseModel();
        }
        catch (Exception e)
        {
            // Any other exception keeps only its message.
            throw new ToLockFailedException(string.Empty, e.Message);
        }
        
        // Code 926 counts as success, just like Success.
        if (result.Success || result.Code == 926)
        {
            return;
        }

        throw new ToLockFailedException(string.Empty, result.GetMessage());
    }

    public void ResetTermin(int idTermin)
    {
        // This throws through GetTermin when the meeting does not exist.
        var termin = this.GetTermin(idTermin);
        List<Media> allMedias = [];

        allMedias.AddRange(termin.Einladungen);
        allMedias.AddRange(termin.Vorlagen);
        allMedias.AddRange(termin.Niederschriften);
        allMedias.AddRange(termin.Anlagen);
        
        // Agenda items add their proposal and decision with attachments. Their process adds its
        // proposal with attachments and its minutes without attachments.
        var tops = this.vorgangProvider.GetTopsForTermin(idTermin);
        foreach (var top in tops)
        {
            if (top.Vorlage != null)
            {
                allMedias.Add(top.Vorlage);
                allMedias.AddRange(top.Vorlage.Anlagen);
            }

            if (top.Beschluss != null)
            {
                allMedias.Add(top.Beschluss);
                allMedias.AddRange(top.Beschluss.Anlagen);
            }

            var vorgang = top.Vorgang;
            if (vorgang == null)
            {
                continue;
            }
            
            if (vorgang.Vorlage != null)
            {
                allMedias.Add(vorgang.Vorlage);
                allMedias.AddRange(vorgang.Vorlage.Anlagen);
            }
            if (vorgang.Niederschrift != null)
            {
                allMedias.Add(vorgang.Niederschrift);
            }
        }

        // The same media can be reached by several paths. Duplicates are reduced to the first per
        // MediaId, and ids of zero or below are skipped.
        var medias = allMedias
            .GroupBy(m => m.MediaId)
            .Select(g => g.First())
            .Where(m => m.MediaId > 0);
        var ids = medias.Select(m => m.MediaId).OrderBy(i => i).ToArray();

        using RichDbContextBase database = this.dbFactory.CreateDbContext();
        // Rows are loaded tracked, so SaveChanges writes the flag. Ids with no stored row are
        // simply not matched.
        foreach (var media in database.Medias.Where(m => ids.Contains(m.MediaId)))
        {
            media.ForceUpdate = true;
        }
        database.SaveChanges();
    }
}
