/*
 * A page thumbnail control bound to itself. Page is fixed in the constructor before the XAML
 * loads, and the image is set later. HasImage reports whether an image has been set, and passing
 * null to SetThumbnailImage clears it.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace QUANOLIO_RICH.classes.controls;

public partial class ThumbnailItem : UserControl
{
    #region Properties
    public int Page { get; private set; }
    #endregion

    #region Constructor and Methods
    public ThumbnailItem(int page)
    {
        Page = page;
        InitializeComponent();
        DataContext = this;
    }

    public void SetThumbnailImage(BitmapSource thumbnail)
    {
        ThumbnailImage.Source = thumbnail;
    }

    public bool HasImage()
    {
        return ThumbnailImage.Source != null;
    }
    #endregion
}
