/*
 * Creates on the server a channel that so far exists only locally, then moves the local row and
 * its messages to the id the server assigned and broadcasts the server's channel model.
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
	public class PostChannelTask : ATask
	{
		private readonly int? ChannelId;

		public PostChannelTask(Dictionary<string, string> parameter, IDependencyContainer dependencies, RichTask task) : base(dependencies, task)
		{
			if (parameter.ContainsKey("id"))
				ChannelId = Convert.ToInt32(parameter["id"]);
		}

		public async override Task Process()
		{
			if (!zendeNo.SC.ChatIsActive || !ChannelId.HasValue)
				throw new Exception($"Chat ist nicht aktiv oder ChannelId ({ChannelId}) fehlt");
			using (RichDbContextBase db = RichDbContextProvider.CreateContext())
			{
				DAO.Channel dbChannel = db.Channels.SingleOrDefault(c => c.Id == ChannelId)
					?? throw new Exception($"Channel ({ChannelId}) konnte nicht ermittelt werden.");
				// Only the origin and the system group are sent; the server returns the full
				// channel including its id.
				var createModel = new
				{
					IdHerkunft = dbChannel.IdHerkunft,
					TypHerkunft = dbChannel.TypHerkunft,
					IdSystemgroup = dbChannel.IdSystemgroup,
				};
				ChannelModel model = await RimClient.PostChannel(createModel);
				dbChannel.Update(model);
				// The key of a tracked entity cannot be changed in place, so the row is deleted
				// and re-added under the server id, each step saved separately.
				if (dbChannel.Id != model.Id)
				{
					db.Channels.Remove(dbChannel);
					db.SaveChanges();
					dbChannel.Id = model.Id;
					db.Channels.Add(dbChannel);
					db.SaveChanges();
				}
				// ChannelId still holds the old local id, so this finds the messages that must
				// follow the channel to its new id.
				foreach (DAO.Message tmpMessage in db.Messages.Where(m => m.IdChannel == ChannelId))
				{
					tmpMessage.IdChannel = model.Id;
				}
				db.SaveChanges();
				Broadcaster.Raise_UpdatedChannel(model);
			}
		}
	}
}
