/*
 * Returns an ImageSource for a Notiz icon, chosen by an optional int.
 */
using System.Windows.Media;

namespace QUANOLIO_RICH.classes.Providers;

public interface IIconProvider
{
    /// <summary>
    /// i defaults to -1 when the caller omits it.
    /// </summary>
    ImageSource GetNotizIcon(int i = -1);
}
