// Stand-in for DevExpress.Xpf.Editors.Settings (not the maker's code): the style setting that
// makes a ComboBoxEdit a multi-select check-box list.
namespace DevExpress.Xpf.Editors.Settings;

public class CheckedComboBoxStyleSettings
{
}
