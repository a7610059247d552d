/*
 * Three modes, Normal, Markable and Clickable; Normal is zero and the default.
 */
namespace LibData.Data
{
    public enum Mode
    {
        Normal,
        Markable,
        Clickable
    }
}
