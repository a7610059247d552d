/*
 * Reads and writes annotations. Most lookups come in two overloads, one taking a Media and one
 * taking typHerkunft and idherkunft, in that order; GetTypHerkunftSide and GetIdHerkunftSide
 * return those two values for a Media. Annotations are saved or deleted by their idRich string, or
 * saved whole. They are created either from an origin pair with a shared flag or from a Media with
 * a string parameter map.
 */
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    public interface IAnnotationProvider
    {
        List<Annotation> GetAnnotations(Media media);
        Annotation GetSideAnnotation(Media media);
        Annotation GetSideAnnotation(int typHerkunft, int idherkunft);
        Annotation GetFactionAnnotation(Media media);
        Annotation GetFactionAnnotation(int typHerkunft, int idherkunft);
        List<AnnotationKoerperschaft> GetFactionAnnotations(int typherkunft, int idherkunft);
        List<AnnotationKoerperschaft> GetFactionAnnotations(Media media);
        Annotation GetAnnotation(string guid);
        bool MediasHaveAnnotations(IEnumerable<Media> medias);

        void SaveAnnotation(string idRich, string note);
        void SaveAnnotation(Annotation annotation);
        void DeleteAnnotation(string idRich);

        Annotation CreateAnnotation(int typHerkunft, int idherkunft, string note, bool isShared);
        Annotation CreateAnnotation(Media media, string note, Dictionary<string, string> parameters);

        int GetTypHerkunftSide(Media media);
        int GetIdHerkunftSide(Media media);
    }
}
