// Stand-in for DevExpress.Xpf.Editors (not the maker's code): a WPF ComboBox. With
// CheckedComboBoxStyleSettings it becomes a multi-select box: every entry is a check box, the
// checked entries are SelectedItems (EditValue is a list of them, or null when none), and the box
// shows their texts (asked through CustomDisplayText) joined with SeparatorString.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors;

public class ComboBoxEdit : ComboBox
{
    private readonly ObservableCollection<object> selectedItems = new();
    private CheckedComboBoxStyleSettings styleSettings;
    private string displayMember;
    private bool isTextEditable = true;
    private bool updating;
    private List<object> checkedValue;

    public ComboBoxEdit()
    {
        selectedItems.CollectionChanged += OnSelectedItemsChanged;
        // Handlers attached after the markup was read get their first say here.
        Loaded += (_, _) => { if (IsCheckedMode) UpdateCheckedText(); };
    }

    public event EventHandler<CustomDisplayTextEventArgs> CustomDisplayText;

    /// <summary>Name of the item property shown for each entry.</summary>
    public string DisplayMember
    {
        get => displayMember;
        set { displayMember = value; ApplyMode(); }
    }

    public bool IsTextEditable
    {
        get => isTextEditable;
        set { isTextEditable = value; ApplyMode(); }
    }

    public CheckedComboBoxStyleSettings StyleSettings
    {
        get => styleSettings;
        set { styleSettings = value; ApplyMode(); }
    }

    /// <summary>Put between the texts of the checked entries.</summary>
    public string SeparatorString { get; set; } = ", ";

    /// <summary>The checked entries (check-box mode).</summary>
    public IList SelectedItems => selectedItems;

    /// <summary>Check-box mode: a list of the checked entries, null when none; otherwise the selected item.</summary>
    public object EditValue
    {
        get => IsCheckedMode ? checkedValue : SelectedItem;
        set
        {
            if (!IsCheckedMode)
            {
                SelectedItem = value;
                return;
            }
            selectedItems.Clear();
            if (value is IEnumerable items)
                foreach (object item in items)
                    selectedItems.Add(item);
        }
    }

    private bool IsCheckedMode => styleSettings != null;

    private void ApplyMode()
    {
        if (IsCheckedMode)
        {
            // The box shows a composed text, so it is a read-only editable combo box.
            DisplayMemberPath = null;
            IsTextSearchEnabled = false;
            IsEditable = true;
            IsReadOnly = true;
            UpdateCheckedText();
        }
        else
        {
            DisplayMemberPath = displayMember;
            IsEditable = isTextEditable;
            IsReadOnly = false;
        }
    }

    private string GetDisplayText(object item)
    {
        if (item == null)
            return string.Empty;
        if (!string.IsNullOrEmpty(displayMember))
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[displayMember];
            if (property != null)
                return property.GetValue(item)?.ToString() ?? string.Empty;
        }
        return item.ToString();
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (!IsCheckedMode || element is not ComboBoxItem container)
            return;
        var checkBox = new CheckBox { Content = GetDisplayText(item), IsChecked = selectedItems.Contains(item) };
        checkBox.Checked += (_, _) => { if (!updating && !selectedItems.Contains(item)) selectedItems.Add(item); };
        checkBox.Unchecked += (_, _) => { if (!updating) selectedItems.Remove(item); };
        container.ContentTemplate = null;
        container.ContentTemplateSelector = null;
        container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        container.Content = checkBox;
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        if (IsCheckedMode)
        {
            // A click on an entry outside its check box toggles it; nothing stays selected.
            object picked = SelectedItem;
            if (picked != null)
            {
                SelectedIndex = -1;
                if (!updating)
                {
                    if (selectedItems.Contains(picked))
                        selectedItems.Remove(picked);
                    else
                        selectedItems.Add(picked);
                }
            }
            return;
        }
        base.OnSelectionChanged(e);
    }

    private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        checkedValue = selectedItems.Count == 0 ? null : selectedItems.ToList();
        if (!IsCheckedMode)
            return;
        updating = true;
        try
        {
            foreach (object item in Items)
                if (ItemContainerGenerator.ContainerFromItem(item) is ComboBoxItem { Content: CheckBox checkBox })
                    checkBox.IsChecked = selectedItems.Contains(item);
        }
        finally
        {
            updating = false;
        }
        UpdateCheckedText();
    }

    private void UpdateCheckedText()
    {
        var texts = new List<string>();
        if (checkedValue == null)
        {
            texts.Add(AskDisplayText(null, string.Empty));
        }
        else
        {
            foreach (object item in checkedValue)
                texts.Add(AskDisplayText(item, GetDisplayText(item)));
        }
        // The handlers may change SeparatorString, so it is read after asking them.
        string text = string.Join(SeparatorString ?? string.Empty, texts);
        updating = true;
        try { Text = text; }
        finally { updating = false; }
    }

    private string AskDisplayText(object item, string defaultText)
    {
        var args = new CustomDisplayTextEventArgs(item, defaultText);
        CustomDisplayText?.Invoke(this, args);
        return args.Handled ? args.DisplayText ?? string.Empty : defaultText;
    }
}
