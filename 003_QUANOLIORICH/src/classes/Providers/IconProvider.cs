/*
 * Loads note icons by index from the application's packed resources.
 */
using System.Windows.Media;

namespace QUANOLIO_RICH.classes.Providers;
public class IconProvider : IIconProvider
{
    public ImageSource GetNotizIcon(int i = -1)
    {
        ImageSourceConverter conv = new();
        // The default -1 resolves to top_notes_-1.png.
        return conv.ConvertFromString($"pack://application:,,,/QUANOLIO RICH;component/resources/top_notes_{i}.png") as ImageSource;
    }
}
