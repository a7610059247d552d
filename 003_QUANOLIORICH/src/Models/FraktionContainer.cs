/*
 * Wraps one faction's id, label and own-faction flag for display, with a Selected flag that starts
 * true and raises change notifications when toggled.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace QUANOLIO_RICH.Models;

public partial class FraktionContainer(int id, string bezeichnung, bool eigene) : ObservableObject
{
    public readonly int Id = id;

    public string Bezeichnung { get; private set; } = bezeichnung;
    [ObservableProperty] private bool selected = true;

    public bool Eigene { get; private set; } = eigene;
}
