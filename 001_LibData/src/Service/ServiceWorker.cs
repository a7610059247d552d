/*
 * Runs one background worker that keeps the local database in step with the server and reports
 * progress through Broadcaster events. GetInstance hands out a single shared instance. Start
 * launches Run on its own thread. Each cycle of Run probes the server and raises online-status
 * events. While online, a cycle processes TasksManager task types in a fixed order, then builds
 * missing full-text indexes, cleans the database and waits for a timeout or a Restart call. Stop
 * clears the shared run flag and blocks until Run signals RunFinished. The static helpers
 * CreateMissingVolltext and DeleteTerminData use their own database contexts.
 */
#pragma warning disable CA1416 // Validate Plattformkompatibilität

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LibData.classes;
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.zendeNo.DAO;
using LibData.Tools;
using LibData.Tools.Crypt;
using Microsoft.EntityFrameworkCore;
using RimHttpClient;
using RimHttpClient.Models;

#nullable enable

namespace LibData.Service;

public class ServiceWorker {
	private static ServiceWorker SW;
	/// <summary>
	/// Static run flag set by Start and cleared by Stop. Run checks it between steps, and
	/// CreateMissingVolltext reads it to abort early.
	/// </summary>
	private static bool ShouldRun = false;
	/// <summary>
	/// When set, every cycle counts as offline and raises the status event each time, not only on a
	/// change.
	/// </summary>
	public static bool forceOfflineMode = false;
	private Thread Thread;
	/// <summary>
	/// Start resets it and Run's finally block sets it, so Stop returns only after the loop has
	/// really ended.
	/// </summary>
	private readonly ManualResetEventSlim RunFinished = new(true);
	/// <summary>
	/// Set by Restart and read during the wait phase under RestartLock. Run clears it after each
	/// wait.
	/// </summary>
	public static bool RestartRun = false;
	public static volatile object RestartLock = new();
	/// <summary>
	/// Last online state that was broadcast, so that later cycles raise OnlineStatusChanged only
	/// when the state flips.
	/// </summary>
	private bool LastStatus = false;
	private readonly IRimHttpClient RimClient;
	private ICrypt Encryptor;

	public bool IsOnline {
		get;
		set;
	}

	private ServiceWorker() {
		RimClient = RimHttpClientProvider.GetClient();
	}

	/// <summary>
	/// With forceNew, the old instance is stopped first, which blocks until its loop has ended if
	/// it was started, and is then replaced.
	/// </summary>
	public static ServiceWorker GetInstance(bool forceNew = false) {
		if (SW == null || forceNew) {
			SW?.Stop();
			SW = new ServiceWorker();
		}

		return SW!;
	}

	/// <summary>
	/// Starts the ServiceWorker unless online access is blocked
	/// </summary>
	public void Start(ICrypt encryptor) {
		// With BlockOnline set, no thread is created and Thread stays null, so a later Stop does
		// not wait.
		if (SC.BlockOnline) {
			return;
		}

		Encryptor = encryptor;
		ShouldRun = true;
		Thread = new Thread(Run);
		RunFinished.Reset();
		Thread.Start();
	}

	/// <summary>
	/// The TasksManager is stopped and its instance removed before waiting. The wait only happens
	/// if Start ever created a thread.
	/// </summary>
	public void Stop() {
		ShouldRun = false;
		TasksManager.Stop();
		TasksManager.RemoveInstance();
		if (Thread != null) {
			RunFinished.Wait();
		}
	}

	/// <summary>
	/// Because this is async void, the dedicated thread ends at the first await that does not
	/// complete at once, and the rest continues elsewhere. Only RunFinished marks the true end.
	/// </summary>
	private async void Run() {
		try {
			// Check Internet-Connection
			GetServerInformationModel? serverInformation = null;
			// A failed probe is swallowed, so serverInformation stays null and the worker starts
			// offline.
			try {
				serverInformation = await RimClient.GetServerInformation();
			} catch {
				//ignored
			}

			IsOnline = serverInformation != null;
			DateTime last_changed_date;
			// The baseline for change detection is the server's LastChanged when online, otherwise
			// the stored setting. Only later server changes raise DataChangedOnline.
			if (IsOnline) {
				try {
					last_changed_date = serverInformation!.LastChanged;
				} catch (Exception) {
					last_changed_date = UserSettings.ReadDateTime("InternetLastChanged");
				}
			} else {
				last_changed_date = UserSettings.ReadDateTime("InternetLastChanged");
			}

			LastStatus = IsOnline;
			// The initial state is always broadcast once, even when offline.
			Broadcaster.Raise_OnlineStatusChanged(IsOnline);

			while (ShouldRun) {
				var startTime = DateTime.Now;
				// Check Internet-Connection
				if (!forceOfflineMode) {
					try {
						serverInformation = await RimClient.GetServerInformation();
						IsOnline = serverInformation != null;
					} catch {
						IsOnline = false;
					}

					if (IsOnline != LastStatus) {
						LastStatus = IsOnline;
						Broadcaster.Raise_OnlineStatusChanged(IsOnline);
					}
				} else {
					IsOnline = false;
					Broadcaster.Raise_OnlineStatusChanged(IsOnline);
				}

				// IsOnline is only true when this cycle's probe returned a non-null result, so
				// serverInformation is set here.
				if (IsOnline) {
					// Example: baseline 10:00 and server 10:05 raises the event once and moves the
					// baseline to 10:05. The next cycle with 10:05 raises nothing.
					if (serverInformation!.LastChanged > last_changed_date) {
						Broadcaster.Raise_DataChangedOnline(false);
						last_changed_date = serverInformation.LastChanged;
					}

					// Chat tasks run only when chat is active. System groups are downloaded before
					// channels, messages, patches and deletes are sent.
					if (SC.ChatIsActive) {
						// Download Systemgroups from server
						if (TasksManager.HasRecentTasks(TasksManager.TaskType.DownloadSystemgroups)) {
							await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadSystemgroups);
						}

						if (TasksManager.HasRecentTasks(TasksManager.TaskType.PostChannel)) {
							// Post new Group to Server
							await TasksManager.ProcessTasks(TasksManager.TaskType.PostChannel);
						}

						if (TasksManager.HasRecentTasks(TasksManager.TaskType.PostMessage)) {
							// Post new Messages to the Server
							await TasksManager.ProcessTasks(TasksManager.TaskType.PostMessage);
						}

						if (TasksManager.HasRecentTasks(TasksManager.TaskType.PatchMessage)) {
							// Patch updated Messages to the Server
							await TasksManager.ProcessTasks(TasksManager.TaskType.PatchMessage);
						}

						if (TasksManager.HasRecentTasks(TasksManager.TaskType.DeleteMessage)) {
							// Delete Messages on the Server
							await TasksManager.ProcessTasks(TasksManager.TaskType.DeleteMessage);
						}
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.CommitAnnotation)) {
						// Post new Annotations to the Server
						await TasksManager.ProcessTasks(TasksManager.TaskType.CommitAnnotation);
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.DeleteAnnotation)) {
						// Delete removed Annotations on the Server
						await TasksManager.ProcessTasks(TasksManager.TaskType.DeleteAnnotation);
					}

					// Synchronize all Annotations with Server
					if (!TasksManager.HasRecentTasks(TasksManager.TaskType.SynchronizeAnnotations)) {
						TasksManager.AddTask(TasksManager.TaskType.SynchronizeAnnotations);
					}

					await TasksManager.ProcessTasks(TasksManager.TaskType.SynchronizeAnnotations);
					// ShouldRun is checked between steps so Stop does not have to wait for the
					// whole cycle.
					if (!ShouldRun) {
						break;
					}

					// Document checks and media downloads appear three times: once for pending
					// work, and again after the Termin/Tops updates and after the news, Akten,
					// groups and list downloads.
					if (TasksManager.HasTasks(TasksManager.TaskType.CheckDocuments)) {
						Broadcaster.Raise_StartedMediasDownload();
						await TasksManager.ProcessTasks(TasksManager.TaskType.CheckDocuments);
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.DownloadMedia)) {
						Broadcaster.Raise_CurrentStatusChanged("Dokumente und Anlagen werden heruntergeladen...");
						Broadcaster.Raise_StartedMediasDownload();
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);
					}

					// The finished event is raised only when DocumentsDownloadStatus reports a
					// running download.
					if (Broadcaster.DocumentsDownloadStatus) {
						Broadcaster.Raise_FinishedMediasDownload();
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.UpdateTermin)) {
						Broadcaster.Raise_CurrentStatusChanged("Termin wird aktualisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.UpdateTermin);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.UpdateTops)) {
						Broadcaster.Raise_CurrentStatusChanged("Tagesordnung wird aktualisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.UpdateTops);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.CheckDocuments)) {
						Broadcaster.Raise_StartedMediasDownload();
						Broadcaster.Raise_CurrentStatusChanged(
							"Neue und fehlende Dokumente und Anlagen werden ermittelt...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.CheckDocuments);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.DownloadMedia)) {
						Broadcaster.Raise_StartedMediasDownload();
						Broadcaster.Raise_CurrentStatusChanged("Dokumente und Anlagen werden heruntergeladen...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);
					}

					if (Broadcaster.DocumentsDownloadStatus) {
						Broadcaster.Raise_FinishedMediasDownload();
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.DownloadNews)) {
						Broadcaster.Raise_CurrentStatusChanged("News und Downloads werden synchronisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadNews);
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.DownloadAkten)) {
						Broadcaster.Raise_CurrentStatusChanged("Akten werden aktualisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadAkten);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.DownloadGruppen)) {
						Broadcaster.Raise_CurrentStatusChanged("Gruppen werden aktualisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadGruppen);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasTasks(TasksManager.TaskType.DownloadToList)) {
						Broadcaster.Raise_CurrentStatusChanged("Fraktionssitzungen werden aktualisiert...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadToList);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.CheckDocuments)) {
						Broadcaster.Raise_StartedMediasDownload();
						Broadcaster.Raise_CurrentStatusChanged(
							"Neue und fehlende Akten und Anlagen werden ermittelt...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.CheckDocuments);
					}

					if (!ShouldRun) {
						break;
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.DownloadMedia)) {
						Broadcaster.Raise_StartedMediasDownload();
						Broadcaster.Raise_CurrentStatusChanged("Akten und Anlagen werden heruntergeladen...");
						await TasksManager.ProcessTasks(TasksManager.TaskType.DownloadMedia);
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.SetNewItem)) {
						await TasksManager.ProcessTasks(TasksManager.TaskType.SetNewItem);
					}

					if (TasksManager.HasRecentTasks(TasksManager.TaskType.SetNews)) {
						await TasksManager.ProcessTasks(TasksManager.TaskType.SetNews);
					}
				}

				Broadcaster.Raise_CurrentStatusChanged("");
				if (!ShouldRun) {
					break;
				}

				// Offline cycles reach this point too, so full-text creation and cleanup run
				// whether or not the server was reachable.
				UserSettings.Write("ForceUpdate", false);
				Broadcaster.Raise_CurrentStatusChanged("Volltext wird erstellt...");
				// preventabort is false, so a Stop during indexing skips the remaining media.
				CreateMissingVolltext(false, Encryptor);

				Broadcaster.Raise_CurrentStatusChanged("Daten werden bereinigt...");
				Updater.CleanDatabase();

				Broadcaster.Raise_CurrentStatusChanged("");

				// Polls once per second. It leaves after 30 s measured from the cycle's start, or
				// earlier when RestartRun is set. Example: a 12 s sync leaves about 18 polls. A 40
				// s sync leaves after a single 1 s sleep.
				var b = false;
				while (!b) {
					if (!ShouldRun) {
						// return rather than break, but the finally block still sets RunFinished.
						return;
					}

					var time = DateTime.Now - startTime;
					if (time.TotalMilliseconds > 30000) {
						b = true;
						// News is queued only when the wait times out and the RIM version check
						// passes. A restart does not queue it.
						if (SC.CheckMinRIMVersion(SC.RIMVersions.NEWS_INCREMENTAL_RIMVERSION_2023)) {
							TasksManager.AddTask(TasksManager.TaskType.DownloadNews);
						}
					} else {
						lock (RestartLock) {
							b = RestartRun;
						}
					}

					Thread.Sleep(1000);
				}

				// A Restart that arrives during a sync cycle stays set until the wait phase and
				// ends it on the first poll. Only then is it cleared.
				lock (RestartLock) {
					RestartRun = false;
				}
			}
		} catch (Exception e) {
			// Any uncaught exception ends the loop for good. Status and download state are closed
			// out before logging.
			Broadcaster.Raise_CurrentStatusChanged("Der Hintergrundprozess ist auf einen Fehler gelaufen und wurde beendet.");
			if (Broadcaster.DocumentsDownloadStatus) {
				Broadcaster.Raise_FinishedMediasDownload();
			}

			Logging.LogException("ServiceWorker beendet", Logging.LogLevel.Critical, e, true);
		} finally {
			RunFinished.Set();
		}
	}

	/// <summary>
	/// Only shortens the current wait. It does not start a stopped worker.
	/// </summary>
	public static void Restart() {
		lock (RestartLock) {
			RestartRun = true;
		}
	}

	/// <summary>
	///     Erstellt fehlende Suchindizes
	/// </summary>
	public static void CreateMissingVolltext(bool preventabort, ICrypt encryptor) {
		// Per-item failures are logged and skipped. Only a failure while loading the list ends the
		// method early.
		try {
			Media[] medien;
			// Loads PDF media not yet indexed, without tracking. The context is disposed before
			// the parallel work, so no context is shared between threads.
			using (var richDbContext = RichDbContextProvider.CreateContext()) {
				medien = richDbContext.Medias
					.Where(m => !m.Volltexterstellt && m.Dateiname.EndsWith(".pdf"))
					.AsNoTracking()
					.ToArray();
			}

			medien.AsParallel().ForAll(m => {
				Logging.Debug($"CreateMissingVolltext: {m.Typ}-{m.Id:d}");
				try {
					// With preventabort false and the worker not running (ShouldRun false), every
					// item returns at once and nothing is indexed.
					if (!preventabort && !ShouldRun) {
						return;
					}

					PdfUtil.SaveTextIndex(m.Typ, m.Id, encryptor);
				} catch (Exception e) {
					Logging.Debug($"CreateMissingVolltext Failed: {m.Typ}-{m.Id:d}: {e.Message}");
				}
			});
			Logging.Debug("CreateMissingVolltext: Done");
		} catch (Exception e) {
			Logging.Debug($"CreateMissingVolltext Failed: {e.Message}");
		}
	}

	/// <summary>
	///     Löscht alle Termine, Tagesordnungspunkte, Vorgänge, Beratungen und Genehmigungsvermerke
	/// </summary>
	public static void DeleteTerminData(bool removeDocs) {
		try {
			// Parents are loaded with their media links. Their collections are cleared and
			// references nulled before removal, so media rows themselves are removed only in the
			// removeDocs step.
			using var db = RichDbContextProvider.CreateContext();
			var docIds = new List<Media>();
			foreach (var termin in db.Termine.Include(t => t.Einladungen).Include(t => t.Niederschriften)
				         .Include(t => t.Akten).Include(t => t.Anlagen).Include(t => t.Vorlagen)
				         .ThenInclude(mm => mm.Media)
				         .Include(t => t.Genehmigungsvermerke)) {
				if (removeDocs) {
					docIds.AddRange(termin.Einladungen);
					docIds.AddRange(termin.Niederschriften);
					docIds.AddRange(termin.Akten);
					docIds.AddRange(termin.Anlagen);
					docIds.AddRange(termin.Vorlagen.Select(tm => tm.Media));
				}

				termin.Einladungen.Clear();
				termin.Niederschriften.Clear();
				termin.Akten.Clear();
				termin.Anlagen.Clear();
				termin.Vorlagen.Clear();
				db.Termine.Remove(termin);
			}

			foreach (var top in db.Tops.Include(t => t.Vorlage).Include(t => t.Akten).Include(t => t.Anlage)) {
				if (removeDocs) {
					if (top.Vorlage != null) {
						docIds.Add(top.Vorlage);
					}

					if (top.Anlage != null) {
						docIds.Add(top.Anlage);
					}

					docIds.AddRange(top.Akten);
				}

				top.Vorlage = null;
				top.Anlage = null;
				top.Akten.Clear();
				top.Idtermin = null;
				top.GuidVorgang = null;
				db.Tops.Remove(top);
			}

			foreach (var vorgang in db.Vorgaenge.Include(v => v.Vorlage).ThenInclude(m => m.MediaMedias)
						 .Include(v => v.Beschluss).ThenInclude(m => m.MediaMedias)
						 .Include(v => v.Vorlagen)) {
				if (removeDocs && vorgang.Vorlage != null) {
					// Media-to-media links of the document are cleared before the document is
					// queued for deletion.
					vorgang.Vorlage.MediaMedias.Clear();
					docIds.Add(vorgang.Vorlage);
				}

				if (removeDocs && vorgang.Beschluss != null) {
					vorgang.Beschluss.MediaMedias.Clear();
					docIds.Add(vorgang.Beschluss);
				}

				vorgang.Vorlage = null;
				vorgang.Vorlagen.Clear();
				db.Vorgaenge.Remove(vorgang);
			}

			foreach (var beratung in db.Beratungen.Include(b => b.Beschluss).ThenInclude(m => m.MediaMedias)) {
				if (removeDocs && beratung.Beschluss != null) {
					beratung.Beschluss.MediaMedias.Clear();
					docIds.Add(beratung.Beschluss);
				}

				beratung.Beschluss = null;
				db.Beratungen.Remove(beratung);
			}

			foreach (var vermerk in db.Genehmigungsvermerke.Include(g => g.Beschluss).ThenInclude(m => m.MediaMedias)) {
				if (removeDocs && vermerk.Beschluss != null) {
					vermerk.Beschluss.MediaMedias.Clear();
					docIds.Add(vermerk.Beschluss);
				}

				vermerk.Beschluss = null;
				db.Genehmigungsvermerke.Remove(vermerk);
			}

			// The first save commits all parent removals. If the later media deletion fails, these
			// removals stay committed and the failure is only logged.
			db.SaveChanges();

			if (removeDocs) {
				// The same media can be collected from several parents, for example a Termin and
				// one of its Tops, so duplicates are dropped by MediaId.
				docIds = docIds.GroupBy(m => m.MediaId).Select(g => g.First()).ToList();
				db.Medias.RemoveRange(docIds);

				// Full-text index rows are matched by type and id. Entries for types "D" and "A"
				// are removed along with their media.
				var dIds = docIds.Where(m => m.Typ == "D").Select(m => m.Id).ToArray();
				var aIds = docIds.Where(m => m.Typ == "A").Select(m => m.Id).ToArray();
				db.Volltextindizes.RemoveRange(db.Volltextindizes.Where(v => v.Typ == "D" && dIds.Contains(v.Id)));
				db.Volltextindizes.RemoveRange(db.Volltextindizes.Where(v => v.Typ == "A" && aIds.Contains(v.Id)));
				db.SaveChanges();
			}
		} catch (Exception ex) {
			Logging.Warn("Termine konnten nicht erfolgreich gelöscht werden\n" + ex.Message);
		}
	}
}
