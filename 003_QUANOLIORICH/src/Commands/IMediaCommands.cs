/*
 * Exposes relay commands, each taking a Media, for opening a single or a composed media.
 */
using CommunityToolkit.Mvvm.Input;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Commands
{
    public interface IMediaCommands
    {
        IRelayCommand<Media> OpenSingleMediaCommand { get; }
        IRelayCommand<Media> OpenComposedMediaCommand { get; }
    }
}
