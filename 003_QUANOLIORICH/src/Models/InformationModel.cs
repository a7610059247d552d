namespace QUANOLIO_RICH.Models;

public class InformationModel
{
    public string Label { get; }
    public string Value { get; }
    public string Link { get; }
    public string Tooltip { get; }
    public Mode Mode { get; }

    /// <summary>
    /// The two constructors fix the mode: this one gives Markable or Normal and leaves link and tooltip
    /// empty.
    /// </summary>
    public InformationModel(string label, string value, bool markable = false)
    {
        Label = label;
        Value = value;
        Link = string.Empty;
        Tooltip = string.Empty;
        Mode = markable ? Mode.Markable : Mode.Normal;
    }

    /// <summary>
    /// Any item with a link is always Clickable.
    /// </summary>
    public InformationModel(string label, string value, string link, string tooltip)
    {
        Label = label;
        Value = value;
        Link = link;
        Tooltip = tooltip;
        Mode = Mode.Clickable;
    }
}
