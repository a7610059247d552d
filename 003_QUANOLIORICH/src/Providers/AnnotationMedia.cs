/*
 * Holds an Annotation and a Media together as one value; either property may be null.
 */
using QUANOLIO_RICH.Models.dao;
using System.Diagnostics.CodeAnalysis;

namespace QUANOLIO_RICH.Providers
{
    public class AnnotationMedia
    {
        [AllowNull]
        public Annotation Annotation { get; set; }
        [AllowNull]
        public Media Media { get; set; }
    }
}
