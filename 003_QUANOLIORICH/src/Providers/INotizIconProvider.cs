using QUANOLIO_RICH.Controls;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    /// <summary>
    /// Chooses which note icon to show for a document.
    /// </summary>
    public interface INotizIconProvider
    {
        NotizIcon GetNotizIcon(Media media);
    }
}
