/*
 * Bundles a media record, a Termin and a Volltextindex entry so they can be passed together.
 */
using LibData.classes.dao;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers
{
    public class MediaTerminVolltext
    {
        public Media Media { get; set; }
        public Termin Termin { get; set; }
        public Volltextindex Volltextindex { get; set; }
    }
}
