// Stand-in for DevExpress.Mvvm.UI (not the maker's code): walks the visual tree below an element.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Mvvm.UI;

public static class LayoutTreeHelper
{
    /// <summary>All visual descendants, breadth first (the element itself not included).</summary>
    public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent)
    {
        var queue = new Queue<DependencyObject>();
        queue.Enqueue(parent);
        while (queue.Count > 0)
        {
            DependencyObject current = queue.Dequeue();
            if (current is not Visual and not System.Windows.Media.Media3D.Visual3D)
                continue;
            int count = VisualTreeHelper.GetChildrenCount(current);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(current, i);
                yield return child;
                queue.Enqueue(child);
            }
        }
    }
}
