/*
 * Synchronizes system groups from the server into the local database incrementally. Process reads
 * the last sync time from UserSettings and downloads every page of groups changed since then. For
 * each group it deletes, updates or inserts the local Systemgroup with its Koerperschaft links,
 * and on deletion also removes its channels. All changes go through one SaveChanges, and only
 * after that is the server time stored as the new sync point. Any exception is logged and
 * swallowed, so the stored time stays unchanged and the next run requests the same range again.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using LibData.Tools;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models;
using RimHttpClient.Models.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
	public class DownloadSystemgroupsTask : ATask
	{
		public DownloadSystemgroupsTask(IDependencyContainer dependencies, RichTask task) : base(dependencies, task) { }

		public async override Task Process()
		{
			try
			{
				// Unlike the per-item tasks, an inactive chat ends this task quietly instead of
				// throwing.
				if (!zendeNo.SC.ChatIsActive)
					return;

				// Without a stored value the sync starts at 1970; one minute is subtracted so
				// changes made close to the previous sync time are fetched again.
				DateTime lastModified = UserSettings
					.ReadDateTime("LastUpdateSystemgroups", Utils.ParseDate("01.01.1970 00:00", "dd.MM.yyyy HH:mm"))
					.AddMinutes(-1);
				PaginationModel<SystemgroupModel> data = await RimClient.GetSystemgroups(lastModified, true);
				// Pages may repeat a group; grouping by Id keeps only the first occurrence of
				// each.
				List<SystemgroupModel> systemgroups = (await data.GetCompleteData(RimClient))
					.GroupBy(s => s.Id)
					.Select(g => g.First())
					.ToList();
				if (systemgroups.Count == 0)
					return;

				using (RichDbContextBase db = RichDbContextProvider.CreateContext())
				{
					foreach (SystemgroupModel model in systemgroups)
					{
						if (model.GeloeschtAm.HasValue)
						{
							DAO.Systemgroup dbEntity = db.Systemgroups
								.Include(s => s.SystemgroupKoerperschaften)
								.SingleOrDefault(s => s.Id == model.Id);
							if (dbEntity != null)
							{
								// Link rows are removed from the Koerperschaft side as well as
								// from the group, so neither loaded collection keeps the old link.
								foreach (DAO.Koerperschaft koerperschaft in db.Koerperschaften
									.Include(k => k.SystemgroupKoerperschaften)
									.Where(k => dbEntity.SystemgroupKoerperschaften.Select(sk => sk.KoerperschaftId).Contains(k.Id)))
								{
									koerperschaft.SystemgroupKoerperschaften.RemoveAll(sk => sk.SystemgroupId == dbEntity.Id);
								}
								dbEntity.SystemgroupKoerperschaften.Clear();
								db.Channels.RemoveRange(db.Channels.Where(c => c.IdSystemgroup == dbEntity.Id));
								db.Systemgroups.Remove(dbEntity);
							}
						}
						else
						{
							DAO.Systemgroup dbEntity = db.Systemgroups
								.Include(s => s.SystemgroupKoerperschaften)
								.SingleOrDefault(s => s.Id == model.Id);
							if (dbEntity != null)
							{
								dbEntity.Update(model);
								foreach (DAO.Koerperschaft koerperschaft in db.Koerperschaften
									.Include(k => k.SystemgroupKoerperschaften)
									.Where(k => dbEntity.SystemgroupKoerperschaften.Select(sk => sk.KoerperschaftId).Contains(k.Id)))
								{
									koerperschaft.SystemgroupKoerperschaften.RemoveAll(sk => sk.SystemgroupId == dbEntity.Id);
								}
								dbEntity.SystemgroupKoerperschaften.Clear();
								// Links are rebuilt from model.Members; member ids with no local
								// Koerperschaft are skipped.
								dbEntity.SystemgroupKoerperschaften.AddRange(db.Koerperschaften.Where(k => model.Members.Contains(k.Id)).Select(k => new DAO.SystemgroupKoerperschaft(k, dbEntity)));
							}
							else
							{
								dbEntity = new DAO.Systemgroup(model);
								db.Systemgroups.Add(dbEntity);
								dbEntity.SystemgroupKoerperschaften.AddRange(db.Koerperschaften.Where(k => model.Members.Contains(k.Id)).Select(k => new DAO.SystemgroupKoerperschaft(k, dbEntity)));
							}
						}
					}
					db.SaveChanges();
				}
				// Uses the server's time, not the local clock, as the next lower bound.
				UserSettings.Write("LastUpdateSystemgroups", data.ServerDateTime);
			}
			catch (Exception ex)
			{
				Logging.LogException("Fehler beim Abgleich der Systemgroups: ", Logging.LogLevel.Debug, ex, true);
			}
		}
	}
}
