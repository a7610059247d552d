/*
 * Entry with an Id, a Bezeichnung and an observable Selected flag that starts true.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace QUANOLIO_RICH.ViewModels;

public partial class RechercheGremiumContainer : ObservableObject
{
    public readonly int Id;

    public string Bezeichnung { get; private set; }

    [ObservableProperty]
    private bool selected;

    public RechercheGremiumContainer(int id, string bezeichnung)
    {
        Id = id;
        Bezeichnung = bezeichnung;
        // Sets the field directly, so no change notification fires during construction.
        selected = true;
    }
}
