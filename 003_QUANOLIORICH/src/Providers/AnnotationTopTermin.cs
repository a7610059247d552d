/*
 * Bundles an Annotation with a Top and a Termin into one record; each of the three properties
 * accepts null.
 */
using QUANOLIO_RICH.Models.dao;
using System.Diagnostics.CodeAnalysis;

namespace QUANOLIO_RICH.Providers
{
    public class AnnotationTopTermin
    {
        [AllowNull]
        public Annotation Annotation { get; set; }
        [AllowNull]
        public Top Top { get; set; }
        [AllowNull]
        public Termin Termin { get; set; }
    }
}
