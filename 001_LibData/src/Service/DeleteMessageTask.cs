/*
 * Deletes one chat message, first on the server through RimClient and then from the local
 * database, and then notifies listeners through Broadcaster about the removed message and, for a
 * reply, about its parent.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
	public class DeleteMessageTask : ATask
	{
		/// <summary>
		/// Read from the "id" parameter; it stays null when the key is absent, and Process then
		/// throws.
		/// </summary>
		private readonly int? MessageId;

		public DeleteMessageTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			if (parameter.ContainsKey("id"))
				MessageId = Convert.ToInt32(parameter["id"]);
		}

		public async override Task Process()
		{
			if (!zendeNo.SC.ChatIsActive || !MessageId.HasValue)
				throw new Exception($"Chat ist nicht aktiv oder MessageId ({MessageId}) fehlt");
			// The server call runs first, so if it throws, the local row is kept.
			await RimClient.DeleteMessage(MessageId.Value);
			using (RichDbContextBase db = RichDbContextProvider.CreateContext())
			{
				DAO.Message dbMessage = db.Messages
					.SingleOrDefault(m => m.Id == MessageId);
				db.Messages.Remove(dbMessage);
				db.SaveChanges(true);
				Broadcaster.Raise_UpdatedMessage(dbMessage);
				if (dbMessage.IdParent.HasValue)
				{
					Broadcaster.Raise_UpdatedMessage(db.Messages.SingleOrDefault(m => m.Id == dbMessage.IdParent));
				}
			}
		}
	}
}
