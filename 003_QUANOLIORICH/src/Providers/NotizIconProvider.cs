/*
 * Works out which note markers to show for a media item by combining the Local and Global flags of
 * NotizIcon. The Chat user setting chooses the source: chat channels when it is on, annotations
 * when it is off, and the two sources are never mixed. Both flags can be set at once, and None is
 * returned when nothing matches.
 */
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Controls;
using QUANOLIO_RICH.Models.dao;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.Providers
{
    public class NotizIconProvider : INotizIconProvider
    {
        private readonly IUserSettingsProvider userSettings;
        private readonly IAnnotationProvider annotationProvider;
        private readonly IChatProvider chatProvider;

        public NotizIconProvider(IServiceProvider services)
        {
            userSettings = services.GetRequiredService<IUserSettingsProvider>();
            annotationProvider = services.GetRequiredService<IAnnotationProvider>();
            chatProvider = services.GetRequiredService<IChatProvider>();
        }

        public NotizIcon GetNotizIcon(Media media)
        {
            NotizIcon result = NotizIcon.None;
            if (userSettings.ReadBool("Chat", fallback: false))
            {
                // The system group looked up with 102 marks the private channel; every other
                // channel of this media counts toward Global.
                Systemgroup? privateGroup = chatProvider.GetSystemGroupByTypHerkunft(102);
                List<Channel> channels = chatProvider.GetChannels(chatProvider.GetTypHerkunft(media), chatProvider.GetIdHerkunft(media));

                if (channels
                    .Where(c => c.IdSystemgroup != privateGroup?.Id)
                    .Any(c => chatProvider.ChannelHasMessages(c.Id)))
                {
                    result |= NotizIcon.Global;
                }

                // SingleOrDefault throws if two channels belong to the private group. Local is set
                // only when the newest private message, ordered by Erstellt and then by Id, has
                // non-empty text, so a cleared last message hides the marker.
                if (channels.SingleOrDefault(c => c.IdSystemgroup == privateGroup?.Id)?.Id is int privateChannelId
                    && !string.IsNullOrEmpty(chatProvider.GetMessages(privateChannelId).OrderByDescending(m => m.Erstellt).ThenByDescending(m => m.Id).FirstOrDefault()?.Text))
                {
                    result |= NotizIcon.Local;
                }
            }
            else
            {
                if (annotationProvider.GetSideAnnotation(media) is not null)
                {
                    result |= NotizIcon.Local;
                }

                // Either a single faction annotation or a non-empty list of them is enough to set
                // Global.
                if (annotationProvider.GetFactionAnnotation(media) is not null
                    || annotationProvider.GetFactionAnnotations(media).Count > 0)
                {
                    result |= NotizIcon.Global;
                }
            }

            return result;
        }
    }
}
