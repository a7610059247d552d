// Stand-in for the pdftron PDF engine (not the maker's code): an ink annotation as a list of
// paths of points, read by index.
using System.Collections.Generic;

namespace pdftron.PDF.Annots
{
    public class Ink
    {
        private readonly List<List<Point>> paths = new List<List<Point>>();

        public int GetPathCount() => paths.Count;
        public int GetPointCount(int pathIndex) => paths[pathIndex].Count;
        public Point GetPoint(int pathIndex, int pointIndex) => paths[pathIndex][pointIndex];
    }
}
