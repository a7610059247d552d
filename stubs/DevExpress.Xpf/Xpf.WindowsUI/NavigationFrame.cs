// Stand-in for DevExpress.Xpf.WindowsUI (not the maker's code): a ContentControl that shows one
// view at a time. Navigate creates the view from its simple type name (searched in the entry
// assembly), handing the parameter to a constructor that takes it, or else to the view model's
// ISupportParameter.Parameter; GoBack shows the previous view again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.WindowsUI;

public class NavigationFrame : ContentControl
{
    private readonly Stack<object> journal = new();

    public void Navigate(string viewType, object param, bool saveToJournal)
    {
        // Views are created on the frame's own thread, whichever thread asks.
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(() => Navigate(viewType, param, saveToJournal));
            return;
        }
        object view = CreateView(viewType, param);
        if (saveToJournal && Content != null)
            journal.Push(Content);
        Content = view;
    }

    public void GoBack()
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(GoBack);
            return;
        }
        if (journal.Count > 0)
            Content = journal.Pop();
    }

    private static object CreateView(string viewType, object param)
    {
        Type type = FindViewType(viewType)
            ?? throw new InvalidOperationException($"No view type named '{viewType}' in the entry assembly.");

        if (param != null)
        {
            ConstructorInfo withParam = type.GetConstructors().FirstOrDefault(c =>
            {
                ParameterInfo[] parameters = c.GetParameters();
                return parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(param);
            });
            if (withParam != null)
                return withParam.Invoke(new[] { param });
        }

        object view = Activator.CreateInstance(type);
        if (view is FrameworkElement element)
        {
            if (element.DataContext is ISupportParameter target)
            {
                target.Parameter = param;
            }
            else if (element.DataContext == null)
            {
                // The view model may be set later (e.g. on load): hand the parameter on then.
                void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
                {
                    element.DataContextChanged -= OnDataContextChanged;
                    if (e.NewValue is ISupportParameter late)
                        late.Parameter = param;
                }
                element.DataContextChanged += OnDataContextChanged;
            }
        }
        return view;
    }

    private static Type FindViewType(string name)
    {
        Assembly assembly = Assembly.GetEntryAssembly();
        if (assembly == null)
            return null;
        Type[] types;
        try
        {
            types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            types = e.Types.Where(t => t != null).ToArray();
        }
        Type[] matches = types.Where(t => t.Name == name && !t.IsAbstract && t.IsClass).ToArray();
        // Elements first: another class may share the view's name.
        return matches.FirstOrDefault(t => typeof(FrameworkElement).IsAssignableFrom(t)) ?? matches.FirstOrDefault();
    }
}
