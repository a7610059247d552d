// Stand-in for DevExpress.Xpf.Editors (not the maker's code): event data of the editors.
using System;

namespace DevExpress.Xpf.Editors;

/// <summary>Raised by TextEdit on each text change.</summary>
public class EditValueChangedEventArgs : EventArgs
{
}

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
