// Stand-in for DevExpress.Xpf.Editors (not the maker's code): a WPF TextBox holding a number.
// The typed text becomes Value on Enter or leaving the box (kept at or above MinValue, whole
// unless IsFloatValue); the Up/Down keys add or take one.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors;

public class SpinEdit : TextBox
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(SpinEdit),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValueToLimits));

    public SpinEdit()
    {
        Text = FormatValue();
    }

    public decimal Value
    {
        get => (decimal)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    private decimal minValue = decimal.MinValue;

    public decimal MinValue
    {
        get => minValue;
        set { minValue = value; CoerceValue(ValueProperty); }
    }

    private bool isFloatValue = true;

    public bool IsFloatValue
    {
        get => isFloatValue;
        set { isFloatValue = value; CoerceValue(ValueProperty); }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        switch (e.Key)
        {
            case Key.Up: CommitText(); Value += 1; e.Handled = true; break;
            case Key.Down: CommitText(); Value -= 1; e.Handled = true; break;
            case Key.Enter: CommitText(); break;
        }
    }

    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        CommitText();
    }

    private void CommitText()
    {
        if (decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal parsed))
            Value = parsed;
        Text = FormatValue(); // shows the coerced value, or restores it after invalid input
    }

    private string FormatValue() => Value.ToString(CultureInfo.CurrentCulture);

    private static object CoerceValueToLimits(DependencyObject d, object baseValue)
    {
        var edit = (SpinEdit)d;
        decimal value = Math.Max((decimal)baseValue, edit.MinValue);
        return edit.IsFloatValue ? value : Math.Round(value, MidpointRounding.AwayFromZero);
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var edit = (SpinEdit)d;
        edit.Text = edit.FormatValue();
    }
}
