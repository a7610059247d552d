/*
 * Annotation reads, writes and checks. Most reads come in pairs: one overload takes a Media and
 * the other takes a typHerkunft and idherkunft pair. Saving and deleting are keyed by a string
 * idRich, while creation takes the int pair and returns the new Annotation.
 */
using System.Collections.Generic;
using LibData.zendeNo.DAO;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.classes.Providers;

public interface IAnnotationProvider
{
    List<Annotation> GetAnnotations(Media media);
    Annotation GetSideAnnotation(Media media);
    Annotation GetSideAnnotation(int typHerkunft, int idherkunft);
    Annotation GetFactionAnnotation(Media media);
    Annotation GetFactionAnnotation(int typHerkunft, int idherkunft);
    List<AnnotationKoerperschaft> GetFactionAnnotations(int typherkunft, int idherkunft);
    List<AnnotationKoerperschaft> GetFactionAnnotations(Media media);

    /// <summary>
    /// Answers for a whole set of media at once and returns a single flag.
    /// </summary>
    bool MediasHaveAnnotations(IEnumerable<Media> medias);

    void SaveAnnotation(string idRich, string note);

    void DeleteAnnotation(string idRich);

    Annotation CreateAnnotation(int typHerkunft, int idherkunft, string note, bool isShared, int scId);
}
