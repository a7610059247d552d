/*
 * Pairs either a Koerperschaft or a Gruppe with a shared flag so one list entry can be shown for a
 * sharing choice. Label, icon, tooltip and active state are computed on each read from whichever
 * object was given. Only Shared and the delete-button flag raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using FontAwesome6;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels;

public partial class SharingContainer : ObservableObject
{
    private readonly IStringsProvider strings;

    /// <summary>
    /// Each constructor sets only one of the two objects, and the other stays null; every derived
    /// property tests Koerperschaft for null to tell the cases apart.
    /// </summary>
    public SharingContainer(IStringsProvider strings, Koerperschaft koerperschaft, bool shared)
    {
        this.strings = strings;
        Koerperschaft = koerperschaft;
        Shared = shared;
    }

    public SharingContainer(IStringsProvider strings, Gruppe gruppe, bool shared)
    {
        this.strings = strings;
        Gruppe = gruppe;
        Shared = shared;
    }

    public Koerperschaft? Koerperschaft { get; set; }
    public Gruppe? Gruppe { get; set; }

    /// <summary>
    /// Falls back to an empty string when neither object is set.
    /// </summary>
    public string Bezeichnung => Koerperschaft?.GesamteBezeichnung ?? Gruppe?.Name ?? string.Empty;
    /// <summary>
    /// A group gets Regular_People_Group, type 5 (a user, i.e. administration staff)
    /// Regular_Building, any other type (a person) Regular_User.
    /// </summary>
    public EFontAwesomeIcon Icon => Koerperschaft == null ? EFontAwesomeIcon.Regular_People_Group : Koerperschaft.IdTypKoerperschaft == 5 ? EFontAwesomeIcon.Regular_Building : EFontAwesomeIcon.Regular_User;
    /// <summary>
    /// A group always counts as active, and a missing AK00 entry makes a Koerperschaft inactive.
    /// </summary>
    public bool Active => Koerperschaft == null || Koerperschaft.Active && Koerperschaft.Rights.TryGetValue("AK00", out int ak00Right) && ak00Right > 0;
    public string Tooltip
    {
        get
        {
            string type = strings.GetString("Group");
            if (Koerperschaft != null)
            {
                if (Koerperschaft.IdTypKoerperschaft == 5)
                {
                    type = strings.GetString("Verwaltungsmitarbeiter");
                }
                else
                {
                    type = strings.GetString("Person");
                }
                if (!Koerperschaft.Active)
                {
                    // Appends the inactive text in parentheses after the type label.
                    type += " (" + strings.GetString("inactive") + ")";
                }
            }
            return type;
        }
    }
    [ObservableProperty]
    private bool shared;
    [ObservableProperty]
    private bool showBtnAkDeleteSharing = true;
}
