// Stand-in for the pdftron PDF engine (not the maker's code; no registry serves it): a plain
// stand-in that does no PDF work. An ink annotation here has no paths.
namespace pdftron.PDF.Annots
{
    public class Ink
    {
        public int GetPathCount() => 0;
        public int GetPointCount(int pathIndex) => 0;
        public Point GetPoint(int pathIndex, int pointIndex) => default;
    }
}
