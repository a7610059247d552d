// Stand-in for DevExpress.Xpf.Editors (not the maker's code): a WPF TextBox that also reports
// each text change as EditValueChanged.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors;

public class TextEdit : TextBox
{
    private string lastText = string.Empty;

    public event EditValueChangedEventHandler EditValueChanged;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        string oldText = lastText;
        lastText = Text;
        EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldText, lastText));
    }
}
