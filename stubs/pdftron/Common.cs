// Stand-in for the pdftron PDF engine (not the maker's code): Matrix2D, an affine matrix
// [a b c d h v] (x' = a*x + c*y + h, y' = b*x + d*y + v) with the product the project uses.
namespace pdftron.Common
{
    public class Matrix2D
    {
        public double m_a, m_b, m_c, m_d, m_h, m_v;

        public Matrix2D() : this(1, 0, 0, 1, 0, 0) { }

        public Matrix2D(double a, double b, double c, double d, double h, double v)
        {
            m_a = a; m_b = b; m_c = c; m_d = d; m_h = h; m_v = v;
        }

        public Matrix2D(Matrix2D other) : this(other.m_a, other.m_b, other.m_c, other.m_d, other.m_h, other.m_v) { }

        /// <summary>Composition: (left * right) maps a point through right first, then left.</summary>
        public static Matrix2D operator *(Matrix2D left, Matrix2D right) => new Matrix2D(
            left.m_a * right.m_a + left.m_c * right.m_b,
            left.m_b * right.m_a + left.m_d * right.m_b,
            left.m_a * right.m_c + left.m_c * right.m_d,
            left.m_b * right.m_c + left.m_d * right.m_d,
            left.m_a * right.m_h + left.m_c * right.m_v + left.m_h,
            left.m_b * right.m_h + left.m_d * right.m_v + left.m_v);
    }
}
