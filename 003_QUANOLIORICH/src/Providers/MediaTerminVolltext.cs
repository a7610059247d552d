/*
 * Groups a Media, a Termin and a Volltextindex into one object; any of the three properties may
 * hold null.
 */
using QUANOLIO_RICH.Models.dao;
using System.Diagnostics.CodeAnalysis;

namespace QUANOLIO_RICH.Providers
{
    public class MediaTerminVolltext
    {
        [AllowNull]
        public Media Media { get; set; }
        [AllowNull]
        public Termin Termin { get; set; }
        [AllowNull]
        public Volltextindex Volltextindex { get; set; }
    }
}
