// Stand-in for DevExpress.Xpf.Editors (not the maker's code): a control hosting a WPF PasswordBox
// whose password is exposed (and bindable) as Text; focus is handed on to the inner box.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors;

public class PasswordBoxEdit : ContentControl
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(PasswordBoxEdit),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

    private readonly PasswordBox passwordBox = new();
    private bool syncing;

    public PasswordBoxEdit()
    {
        IsTabStop = false;
        Content = passwordBox;
        passwordBox.PasswordChanged += (_, _) =>
        {
            if (syncing)
                return;
            syncing = true;
            try { Text = passwordBox.Password; }
            finally { syncing = false; }
        };
    }

    /// <summary>The password in clear text.</summary>
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);
        if (ReferenceEquals(e.NewFocus, this))
            passwordBox.Focus();
    }

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var edit = (PasswordBoxEdit)d;
        if (edit.syncing)
            return;
        edit.syncing = true;
        try { edit.passwordBox.Password = (string)e.NewValue ?? string.Empty; }
        finally { edit.syncing = false; }
    }
}
