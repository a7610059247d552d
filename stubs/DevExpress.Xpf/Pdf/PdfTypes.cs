// Stand-in for DevExpress.Pdf (not the maker's code): the plain PDF value types the project uses
// (points, quadrilaterals, colours, rectangles, positions, search results, destinations), with
// only the members it calls.
using System.Collections.Generic;

namespace DevExpress.Pdf;

/// <summary>A point in page coordinates (points, origin bottom-left).</summary>
public struct PdfPoint
{
    public PdfPoint(double x, double y)
    {
        X = x;
        Y = y;
    }

    public double X { get; }

    public double Y { get; }
}

public class PdfQuadrilateral
{
    public PdfQuadrilateral(PdfPoint p1, PdfPoint p2, PdfPoint p3, PdfPoint p4)
    {
        P1 = p1;
        P2 = p2;
        P3 = p3;
        P4 = p4;
    }

    public PdfPoint P1 { get; }

    public PdfPoint P2 { get; }

    public PdfPoint P3 { get; }

    public PdfPoint P4 { get; }
}

/// <summary>An RGB colour, each component from 0 to 1.</summary>
public class PdfRGBColor
{
    public PdfRGBColor(double r, double g, double b)
    {
        R = r;
        G = g;
        B = b;
    }

    public double R { get; }

    public double G { get; }

    public double B { get; }
}

/// <summary>The project only creates rectangles and hands them on; their corners are not kept.</summary>
public class PdfRectangle
{
    public PdfRectangle(double left, double bottom, double right, double top)
    {
    }
}

/// <summary>A point on a page; pages are numbered from 1.</summary>
public class PdfDocumentPosition
{
    public PdfDocumentPosition(int pageNumber, PdfPoint point)
    {
        Point = point;
    }

    public PdfPoint Point { get; }
}

/// <summary>A rectangle given by its corner points, in order around it.</summary>
public class PdfOrientedRectangle
{
    public IList<PdfPoint> Vertices { get; } = new List<PdfPoint>();
}

/// <summary>One text search hit: its page (from 1) and the rectangles it covers.</summary>
public class PdfTextSearchResults
{
    public PdfTextSearchResults(int pageNumber, IList<PdfOrientedRectangle> rectangles)
    {
        PageNumber = pageNumber;
        Rectangles = rectangles;
    }

    public int PageNumber { get; }

    public IList<PdfOrientedRectangle> Rectangles { get; }
}

/// <summary>A jump target; pages are indexed from 0.</summary>
public class PdfDestination
{
    public int PageIndex { get; }
}
