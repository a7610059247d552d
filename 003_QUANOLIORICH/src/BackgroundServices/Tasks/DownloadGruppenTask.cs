/*
 * Syncs groups and their Koerperschaften membership from the server into the local database when
 * the "akte" setting is on. It fetches the groups changed since the stored LastUpdateGruppen value
 * and deletes those the server marks with Geloeschtam. It then updates or inserts the rest and
 * replaces each group's member list. The timestamp is written only after both saves succeed, so a
 * failed run fetches the same window again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using RimHttpClient.Models.Frakte;
using task = System.Threading.Tasks.Task;
namespace QUANOLIO_RICH.BackgroundServices.Tasks;

public class DownloadGruppenTask : TaskBase
{
    private readonly IUserSettingsProvider userSettings;

    public DownloadGruppenTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
    {
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
    }

    public static RichTask CreateRichTask()
    {
        return new RichTask()
        {
            Type = TaskType.DownloadGruppenTask
        };
    }
    public override async task Run(CancellationToken cancellationToken)
    {
        try
        {
            if (!userSettings.ReadBool("akte"))
            {
                MarkTaskAsDone();
                return;
            }
            // One day of overlap is subtracted from the stored value. For example, a stored day D
            // at 08:00 asks for changes since day D-1 at 08:00. With nothing stored, the window
            // starts one day before DEFAULT_START_DATE.
            DateTime lastUpdate = userSettings.ReadDateTime("LastUpdateGruppen", DEFAULT_START_DATE).AddDays(-1);
            // The current time is taken before the fetch, so server changes made during the run
            // fall into the next window.
            DateTime currentDate = DateTime.Now;
            using (RichDbContextBase db = dbFactory.CreateDbContext())
            {
                // A null response becomes an HttpRequestException, so it takes the rethrow path
                // instead of being logged as a failure, and the timestamp is not advanced.
                List<GetGruppenModel>? gruppen = await rimHttpClient.GetGruppen(lastUpdate) ?? throw new HttpRequestException("Keine Daten vom Webservice");
                int[] wsDeleted = gruppen.Where(gm => gm.Geloeschtam != null).Select(gm => gm.Id).ToArray();
                IQueryable<Gruppe> dbgruppen = db.Gruppen.Include(g => g.Koerperschaften).Where(g => wsDeleted.Contains(g.Id));
                foreach (Gruppe dbgrp in dbgruppen)
                {
                    // The membership links are cleared before the group is removed, so they go in
                    // the same save as the group.
                    dbgrp.Koerperschaften.Clear();
                    db.Gruppen.Remove(dbgrp);
                }

                await db.SaveChangesAsync(CancellationToken.None);
                // Deleted groups are also in this list; they were removed above, so this loop
                // skips them.
                foreach (GetGruppenModel model in gruppen.Where(gm => gm.Geloeschtam == null))
                {
                    // Include loads the current members, so Clear below drops the existing links
                    // rather than acting on an empty collection.
                    Gruppe? dbGruppe = await db.Gruppen.Include(g => g.Koerperschaften).SingleOrDefaultAsync(g => g.Id == model.Id, CancellationToken.None);
                    if (dbGruppe != null)
                    {
                        dbGruppe.Update(model);
                        dbGruppe.Koerperschaften.Clear();
                        // Member ids with no local Koerperschaften row are left out without an
                        // error, so the membership depends on the Koerperschaften already stored.
                        dbGruppe.Koerperschaften.AddRange(db.Koerperschaften.Where(k => model.Member.Select(km => km.Id).Contains(k.Id)));
                    }
                    else
                    {
                        dbGruppe = Gruppe.CreateFromModel(model);
                        dbGruppe.Koerperschaften.AddRange(db.Koerperschaften.Where(k => model.Member.Select(km => km.Id).Contains(k.Id)));
                        db.Gruppen.Add(dbGruppe);
                    }
                }
                await db.SaveChangesAsync(CancellationToken.None);
            }
            // This is not reached when any exception occurs above, so the window is kept for the
            // next run.
            userSettings.Write("LastUpdateGruppen", currentDate);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (HttpRequestException)
        {
            throw;
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Abgleich der Gruppen");
            MarkTaskAsFailed();
        }
        MarkTaskAsDone();
    }

    protected override TaskType GetTaskType()
    {
        return TaskType.DownloadGruppenTask;
    }
}
