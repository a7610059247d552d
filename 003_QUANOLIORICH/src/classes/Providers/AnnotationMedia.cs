/*
 * Pairs an annotation with one media record in a single object.
 */
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers
{
    public class AnnotationMedia
    {
        public Annotation Annotation { get; set; }
        public Media Media { get; set; }
    }
}
