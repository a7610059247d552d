/*
 * Uploads one locally created message to the server, adopts the server's values and id for the
 * local row, and notifies listeners about the message and, for a reply, its parent.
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
	public class PostMessageTask : ATask
	{
		private readonly int? MessageId;

		public PostMessageTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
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
				DAO.Message message = db.Messages.SingleOrDefault(m => m.Id == MessageId)
					?? throw new Exception($"Message ({MessageId}) konnte nicht ermittelt werden.");

				object createParameter = null;
				// IdParent is sent only for replies, so top-level messages are created without
				// that property.
				if (!message.IdParent.HasValue)
				{
					createParameter = new
					{
						IdChannel = message.IdChannel,
						Text = message.Text,
					};
				}
				else
				{
					createParameter = new
					{
						IdChannel = message.IdChannel,
						Text = message.Text,
						IdParent = message.IdParent,
					};
				}

				MessageModel model = await RimClient.PostMessage(createParameter);
				message.Update(model);
				// As the key cannot be changed on a tracked entity, the old row is deleted and
				// saved, then the entity is added again under the server id; the following
				// SaveChanges inserts it.
				if (message.Id != model.Id)
				{
					db.Messages.Remove(message);
					db.SaveChanges();
					message.Id = model.Id;
					db.Messages.Add(message);
				}
				db.SaveChanges();
				Broadcaster.Raise_UpdatedMessage(message);
				if (message.IdParent.HasValue)
				{
					// Single throws if the parent row is missing locally.
					Broadcaster.Raise_UpdatedMessage(db.Messages.Single(m => m.Id == message.IdParent));
				}
			}
		}
	}
}
