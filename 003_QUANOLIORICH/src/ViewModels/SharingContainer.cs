using CommunityToolkit.Mvvm.ComponentModel;
using FontAwesome6;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.ViewModels;

public partial class SharingContainer : ObservableObject
{
    private readonly IStringsProvider strings;

    /// <summary>
    /// Built for a Koerperschaft target; Gruppe stays null, so the members below treat this entry
    /// as a person or organisation.
    /// </summary>
    public SharingContainer(IStringsProvider strings, Koerperschaft koerperschaft, bool shared)
    {
        this.strings = strings;
        Koerperschaft = koerperschaft;
        Shared = shared;
    }

    /// <summary>
    /// Built for a group target; Koerperschaft stays null, which makes Icon, Active and Tooltip
    /// fall back to their group values.
    /// </summary>
    public SharingContainer(IStringsProvider strings, Gruppe gruppe, bool shared)
    {
        this.strings = strings;
        Gruppe = gruppe;
        Shared = shared;
    }

    public Koerperschaft? Koerperschaft { get; set; }
    public Gruppe? Gruppe { get; set; }

    public string Bezeichnung => Koerperschaft?.GesamteBezeichnung ?? Gruppe?.Name ?? string.Empty;
    /// <summary>
    /// With no Koerperschaft the icon is Regular_User; type 5 gives Regular_Building, any other
    /// type gives Regular_People_Group.
    /// </summary>
    public EFontAwesomeIcon Icon => Koerperschaft == null ? EFontAwesomeIcon.Regular_User : Koerperschaft.IdTypKoerperschaft == 5 ? EFontAwesomeIcon.Regular_Building : EFontAwesomeIcon.Regular_People_Group;
    /// <summary>
    /// Groups always count as active; a Koerperschaft also needs an "AK00" right above zero, and a
    /// missing key counts as no right.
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
                    type = strings.GetString("Person");
                }
                else
                {
                    type = strings.GetString("Verwaltungsmitarbeiter");
                }
                if (!Koerperschaft.Active)
                {
                    type += " (" + strings.GetString("inactive") + ")";
                }
            }
            return type;
        }
    }
    /// <summary>
    /// Generated Shared property raises change notifications, so the dialog can bind a toggle to
    /// it.
    /// </summary>
    [ObservableProperty]
    private bool shared;
    [ObservableProperty]
    private bool showBtnAkDeleteSharing = true;
}
