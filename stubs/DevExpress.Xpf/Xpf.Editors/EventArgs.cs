// Stand-in for DevExpress.Xpf.Editors (not the maker's code): event data of the editors.
using System;

namespace DevExpress.Xpf.Editors;

public class EditValueChangedEventArgs : EventArgs
{
    public EditValueChangedEventArgs(object oldValue, object newValue)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }

    public object OldValue { get; }

    public object NewValue { get; }
}

public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

/// <summary>Asks for the text shown for <see cref="EditValue"/>; set Handled to use DisplayText.</summary>
public class CustomDisplayTextEventArgs : EventArgs
{
    public CustomDisplayTextEventArgs(object editValue, string displayText)
    {
        EditValue = editValue;
        DisplayText = displayText;
    }

    public object EditValue { get; }

    public string DisplayText { get; set; }

    public bool Handled { get; set; }
}

public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);
