// Stand-in for DevExpress.Xpf.PdfViewer and DevExpress.Xpf.DocumentViewer (not the maker's code):
// a viewer that renders nothing. It keeps its properties, holds an empty DocumentViewerPanel in a
// DXScrollViewer named PART_ScrollViewer (what the project's behaviors look for), and maps page
// points to pixels linearly at the zoom factor. With nothing rendered there is no page to fit, so
// only ActualSize changes the zoom factor (to 1).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.PdfViewer;

public class PdfViewerControl : FrameworkElement
{
    public static readonly DependencyProperty DocumentSourceProperty =
        DependencyProperty.Register(nameof(DocumentSource), typeof(object), typeof(PdfViewerControl), new PropertyMetadata(null));

    public static readonly DependencyProperty ZoomFactorProperty =
        DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(PdfViewerControl),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomFactorChanged));

    public static readonly DependencyProperty ZoomModeProperty =
        DependencyProperty.Register(nameof(ZoomMode), typeof(ZoomMode), typeof(PdfViewerControl),
            new FrameworkPropertyMetadata(ZoomMode.Custom, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomModeChanged));

    public static readonly DependencyProperty CurrentPageNumberProperty =
        DependencyProperty.Register(nameof(CurrentPageNumber), typeof(int), typeof(PdfViewerControl),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private const double PixelsPerPoint = 96.0 / 72.0;

    private readonly DXScrollViewer scrollViewer;

    public PdfViewerControl()
    {
        scrollViewer = new DXScrollViewer
        {
            Name = "PART_ScrollViewer",
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = new DocumentViewerPanel { Background = Brushes.Transparent },
        };
        AddVisualChild(scrollViewer);
    }

    /// <summary>Raised when ZoomFactor changes.</summary>
    public event RoutedEventHandler ZoomChanged;

    /// <summary>The document to show (a stream, path or bytes); kept, not rendered.</summary>
    public object DocumentSource
    {
        get => GetValue(DocumentSourceProperty);
        set => SetValue(DocumentSourceProperty, value);
    }

    /// <summary>1 is 100 %.</summary>
    public double ZoomFactor
    {
        get => (double)GetValue(ZoomFactorProperty);
        set => SetValue(ZoomFactorProperty, value);
    }

    public ZoomMode ZoomMode
    {
        get => (ZoomMode)GetValue(ZoomModeProperty);
        set => SetValue(ZoomModeProperty, value);
    }

    /// <summary>Pages are numbered from 1.</summary>
    public int CurrentPageNumber
    {
        get => (int)GetValue(CurrentPageNumberProperty);
        set => SetValue(CurrentPageNumberProperty, value);
    }

    public Point ConvertDocumentPositionToPixel(PdfDocumentPosition position)
    {
        double scale = Scale;
        return new Point(position.Point.X * scale, position.Point.Y * scale);
    }

    public PdfDocumentPosition ConvertPixelToDocumentPosition(Point point)
    {
        double scale = Scale;
        return new PdfDocumentPosition(CurrentPageNumber, new PdfPoint(point.X / scale, point.Y / scale));
    }

    private double Scale => (ZoomFactor > 0 ? ZoomFactor : 1.0) * PixelsPerPoint;

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index)
        => index == 0 ? scrollViewer : throw new ArgumentOutOfRangeException(nameof(index));

    protected override Size MeasureOverride(Size availableSize)
    {
        scrollViewer.Measure(availableSize);
        return scrollViewer.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        scrollViewer.Arrange(new Rect(finalSize));
        return finalSize;
    }

    private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var viewer = (PdfViewerControl)d;
        viewer.ZoomChanged?.Invoke(viewer, new RoutedEventArgs());
    }

    private static void OnZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((ZoomMode)e.NewValue == ZoomMode.ActualSize)
            ((PdfViewerControl)d).ZoomFactor = 1.0;
    }
}
