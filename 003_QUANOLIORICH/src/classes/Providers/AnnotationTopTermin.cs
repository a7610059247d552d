/*
 * Holds an annotation together with a Top and a Termin record as one object.
 */
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers
{
    public class AnnotationTopTermin
    {
        public Annotation Annotation { get; set; }
        public Top Top { get; set; }
        public Termin Termin { get; set; }
    }
}
