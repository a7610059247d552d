// Stand-in for the pdftron PDF engine (not the maker's code; no registry serves it): a plain
// stand-in that does no PDF work. It has only the pdftron.PDF members the built project uses:
// the page-rotation enum, a point, and an RGB colour that keeps its three components.
namespace pdftron.PDF
{
    public class Page
    {
        public enum Rotate
        {
            e_0,
            e_90,
            e_180,
            e_270,
        }
    }

    public struct Point
    {
        public double x;
        public double y;
    }

    public class ColorPt
    {
        private readonly double[] components;

        public ColorPt(double c0, double c1, double c2)
        {
            components = new[] { c0, c1, c2 };
        }

        public double Get(int index) => components[index];
    }
}
