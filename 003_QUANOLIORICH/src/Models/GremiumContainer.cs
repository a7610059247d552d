/*
 * Wraps one committee's id, label and own-committee flag for display, with a Selected flag that
 * starts true and raises change notifications when toggled.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace QUANOLIO_RICH.Models;

public partial class GremiumContainer(int id, string bezeichnung, bool eigenes) : ObservableObject
{
    public readonly int Id = id;

    public string Bezeichnung { get; private set; } = bezeichnung;

    [ObservableProperty] private bool selected = true;

    public bool Eigenes { get; private set; } = eigenes;
}
