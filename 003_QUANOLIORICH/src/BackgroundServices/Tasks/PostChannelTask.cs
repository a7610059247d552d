/*
 * Sends one locally created chat channel to the server and reconciles the local data with the
 * server's answer. The request carries only the channel's origin id, origin type and system group,
 * and the returned channel is copied into the local row. When the server assigns a different id,
 * the row is re-keyed and every message pointing at the old local id is repointed. Like the other
 * chat tasks, it is skipped while the "Chat" setting is off.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.BackgroundServices.Tasks
{
    public class PostChannelTask : TaskBase
    {

        private readonly IUserSettingsProvider userSettings;

        private readonly int channelId;

        public PostChannelTask(IServiceProvider services, Dictionary<string, object> parameters, int id) : base(services, parameters, id)
        {
            this.userSettings = services.GetRequiredService<IUserSettingsProvider>();

            this.channelId = (int)(Int64)parameters["id"];
        }

        public static RichTask CreateRichTask(int channelId)
        {
            return new RichTask
            {
                Type = TaskType.PostChannelTask,
                Parameters = new Dictionary<string, object>() { { "id", channelId } }
            };
        }

        public override async Task Run(CancellationToken cancellationToken)
        {
            if (!this.userSettings.ReadBool("Chat", false))
            {
                this.MarkTaskAsDone();
                return;
            }

            try
            {
                using var db = this.dbFactory.CreateDbContext();
                var dbChannel = await db.Channels.SingleAsync(c => c.Id == this.channelId, cancellationToken);
                // Only these three fields go to the server; the local id and the other columns are
                // not sent.
                var wsChannel = await this.rimHttpClient.PostChannel(new
                {
                    IdHerkunft = dbChannel.IdHerkunft,
                    TypHerkunft = dbChannel.TypHerkunft,
                    IdSystemgroup = dbChannel.IdSystemgroup
                });

                dbChannel.Update(wsChannel);
                // EF Core does not allow changing the key of a tracked entity, so the row is
                // deleted and saved, then given the new id and inserted again as a new row.
                if (dbChannel.Id != wsChannel.Id)
                {
                    //Channel hat die ID geändert
                    //alle Messages die noch den alten ChannelLink haben müssen auch geändert werden
                    db.Channels.Remove(dbChannel);
                    await db.SaveChangesAsync(CancellationToken.None);

                    dbChannel.Id = wsChannel.Id;

                    db.Channels.Add(dbChannel);
                    await db.SaveChangesAsync(CancellationToken.None);
                }

                // Filters on the original local id held in channelId; when the id did not change,
                // each assignment writes the same value back.
                var messagesOfLocalChannel = db.Messages.Where(m => m.IdChannel == this.channelId);
                foreach(var messageOfLocalChannel in messagesOfLocalChannel)
                {
                    messageOfLocalChannel.IdChannel = wsChannel.Id;
                }
                // Also persists the copied fields when no re-keying took place.
                await db.SaveChangesAsync(CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
                // Thrown when we're cancelled
                throw;
            }
            catch (HttpRequestException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "Fehler beim Posten eines Channels");
                this.MarkTaskAsFailed();
            }

            this.MarkTaskAsDone();
        }

        protected override TaskType GetTaskType()
        {
            return TaskType.PostChannelTask;
        }
    }
}
