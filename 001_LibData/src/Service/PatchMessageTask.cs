/*
 * Sends the locally stored text of one message to the server, writes the server's version back
 * into the local row and notifies listeners about the message and, for a reply, its parent.
 */
using LibData.classes.dao;
using LibData.classes.zendeno;
using LibData.classes.Providers;
using LibData.zendeNo;
using Microsoft.EntityFrameworkCore;
using RimHttpClient.Models.Chat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LibData.Service
{
	public class PatchMessageTask : ATask
	{
		private readonly int? MessageId;

		public PatchMessageTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			if (parameter.ContainsKey("id"))
				MessageId = Convert.ToInt32(parameter["id"]);
		}

		public async override Task Process()
		{
			if (!zendeNo.SC.ChatIsActive || !MessageId.HasValue)
				throw new Exception($"Chat ist nicht aktiv oder MessageId ({MessageId}) fehlt");
			using (RichDbContextBase db = RichDbContextProvider.CreateContext())
			{
				DAO.Message message = db.Messages
					.SingleOrDefault(m => m.Id == MessageId)
					?? throw new Exception($"Message ({MessageId}) konnte nicht ermittelt werden.");
				// The local text is the input; the values in the server reply then replace the
				// mapped fields of the row.
				MessageModel model = await RimClient.PatchMessage(message.Id, message.Text);
				// The result is built from the server model and its values are applied to
				// the row loaded above.
				DAO.Message updatedMessage = new DAO.Message(model);
				// SetValues copies the new object's property values onto the tracked entity, so
				// SaveChanges updates the existing row instead of inserting a second one.
				db.Entry(message).CurrentValues.SetValues(updatedMessage);
				db.SaveChanges();
				Broadcaster.Raise_UpdatedMessage(updatedMessage);
				if (updatedMessage.IdParent.HasValue)
				{
					// Single throws when the parent row is not stored locally.
					Broadcaster.Raise_UpdatedMessage(db.Messages.Single(m => m.Id == updatedMessage.IdParent));
				}
			}
		}
	}
}
