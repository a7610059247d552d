/*
 * Own, Shared and Docs are bits 1, 2 and 4; combined members are their sums, and the later names
 * alias single bits.
 */
namespace QUANOLIO_RICH.Controls
{
    public enum NotizIcon
    {
        None = 0x0,
        Own = 0x1,
        Shared = 0x2,
        OwnShared = 0x3,
        Docs = 0x4,
        OwnDocs = 0x5,
        SharedDocs = 0x6,
        OwnSharedDocs = 0x7,
        Local = Own,
        Global = Shared,
        Note = Own,
        Channel = Shared,
        Annotation = Docs,
    }
}
