/*
 * Declares asynchronous searches over several record kinds. Each takes two LinqKit
 * ExpressionStarter predicates and returns a list of matches. Document and attachment searches
 * share the MediaTerminVolltext row type. News, annotation-media, message and annotation searches
 * each use their own types, and some add a favoritesOnly flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LibData.zendeNo.DAO;
using LinqKit;

namespace QUANOLIO_RICH.classes.Providers;

/// <summary>
/// Every method receives termsExpression and a second expression as separate predicates, so a
/// caller builds the search-term predicate and the other filter apart from each other.
/// </summary>
public interface IRechercheProvider
{
    Task<List<MediaTerminVolltext>> GetDocumentsE(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression);

    Task<List<MediaTerminVolltext>> GetDocumentsN(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression);

    /// <summary>
    /// Unlike GetDocumentsE and GetDocumentsN, this method and GetDocumentsB take an extra
    /// favoritesOnly flag.
    /// </summary>
    Task<List<MediaTerminVolltext>> GetDocumentsT(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);

    Task<List<MediaTerminVolltext>> GetDocumentsB(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);

    Task<List<MediaTerminVolltext>> GetAttachmentsT(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);


    Task<List<MediaTerminVolltext>> GetAttachmentsB(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);


    /// <summary>
    /// GetAttachmentsS takes no favoritesOnly flag, unlike the T and B attachment searches.
    /// </summary>
    Task<List<MediaTerminVolltext>> GetAttachmentsS(ExpressionStarter<MediaTerminVolltext> termsExpression,
        ExpressionStarter<MediaTerminVolltext> expression);


    /// <summary>
    /// The two predicates here target different types: termsExpression applies to NewsVolltext,
    /// while expression applies to NewsItem, which is also the result type.
    /// </summary>
    Task<List<NewsItem>> GetNewsDownloads(ExpressionStarter<NewsVolltext> termsExpression,
        ExpressionStarter<NewsItem> expression, bool favoritesOnly);


    Task<List<AnnotationMedia>> GetAnnotationsDokument(ExpressionStarter<AnnotationMedia> termsExpression,
        ExpressionStarter<AnnotationMedia> expression);


    /// <summary>
    /// Message searches come in private and shared variants with identical signatures over
    /// MessageChannel.
    /// </summary>
    Task<List<MessageChannel>> GetMessagesPrivate(ExpressionStarter<MessageChannel> termsExpression,
        ExpressionStarter<MessageChannel> expression);

    Task<List<MessageChannel>> GetMessagesShared(ExpressionStarter<MessageChannel> termsExpression,
        ExpressionStarter<MessageChannel> expression);

    /// <summary>
    /// The AnnotationTopTermin searches come in private, shared and faction variants, none of which
    /// takes favoritesOnly.
    /// </summary>
    Task<List<AnnotationTopTermin>> GetAnnotationsPrivate(ExpressionStarter<AnnotationTopTermin> termsExpression,
        ExpressionStarter<AnnotationTopTermin> expression);

    Task<List<AnnotationTopTermin>> GetAnnotationsShared(ExpressionStarter<AnnotationTopTermin> termsExpression,
        ExpressionStarter<AnnotationTopTermin> expression);

    Task<List<AnnotationTopTermin>> GetAnnotationsFaction(ExpressionStarter<AnnotationTopTermin> termsExpression,
        ExpressionStarter<AnnotationTopTermin> expression);
}
