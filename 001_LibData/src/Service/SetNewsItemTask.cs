/*
 * Marks one news item as read or unread on the server and fails unless the server confirms that
 * item.
 */
using LibData.classes.dao;
using LibData.classes.Providers;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
	public class SetNewsItemTask : ATask
	{
		public NewsItemUpdate NewsItemUpdate { get; private set; }

		public SetNewsItemTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			NewsItemUpdate = new NewsItemUpdate
			{
				Id = Convert.ToInt32(parameter["id"]),
				Gelesen = Convert.ToBoolean(parameter["gelesen"]),
			};
		}
		public async override Task Process()
		{
			// The request carries a single update, and the reply is searched for the entry with
			// the same Id.
			NewsItemUpdated updated = (await RimClient.SetNews(new List<NewsItemUpdate> { NewsItemUpdate })).SingleOrDefault(i => i.Id == NewsItemUpdate.Id);
			if (updated != null && updated.Updated)
			{
				return;
			}
			else
			{
				// A missing entry or Updated being false is reported as a WebException, so the
				// call counts as failed even when the request itself succeeded.
				throw new System.Net.WebException($"Fehler beim Aktualisieren der News {NewsItemUpdate.Id}");
			}
		}
	}
}
