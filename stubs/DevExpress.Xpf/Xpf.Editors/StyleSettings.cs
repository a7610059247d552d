// Stand-in for DevExpress.Xpf.Editors.Settings (not the maker's code): style settings that switch
// a ComboBoxEdit's mode; CheckedComboBoxStyleSettings makes it a multi-select check-box list.
namespace DevExpress.Xpf.Editors.Settings;

public abstract class BaseEditStyleSettings
{
}

public class CheckedComboBoxStyleSettings : BaseEditStyleSettings
{
}
