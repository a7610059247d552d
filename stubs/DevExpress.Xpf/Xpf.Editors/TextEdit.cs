// Stand-in for DevExpress.Xpf.Editors (not the maker's code): a WPF TextBox that also reports
// each text change as EditValueChanged.
using System;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors;

public class TextEdit : TextBox
{
    public event EventHandler<EditValueChangedEventArgs> EditValueChanged;

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        base.OnTextChanged(e);
        EditValueChanged?.Invoke(this, new EditValueChangedEventArgs());
    }
}
