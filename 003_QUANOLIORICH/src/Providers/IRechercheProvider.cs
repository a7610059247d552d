/*
 * Declares asynchronous searches. Each one takes two LinqKit ExpressionStarter predicates,
 * termsExpression and expression, which are built up with And or Or before they are passed in.
 * MediaTerminVolltext backs the document and attachment searches, which are split by letter
 * suffix. The news, annotation and message searches use their own record types.
 */
using LinqKit;
using System.Threading.Tasks;
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface IRechercheProvider
    {
        public Task<List<MediaTerminVolltext>> GetDocumentsE(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression);
        public Task<List<MediaTerminVolltext>> GetDocumentsN(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression);
        /// <summary>
        /// Only the T and B document searches, the T and B attachment searches and GetNewsDownloads
        /// take favoritesOnly. The E, N and S variants, the annotation searches and the message
        /// searches do not.
        /// </summary>
        public Task<List<MediaTerminVolltext>> GetDocumentsT(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);
        public Task<List<MediaTerminVolltext>> GetDocumentsB(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);
        public Task<List<MediaTerminVolltext>> GetAttachmentsT(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);
        public Task<List<MediaTerminVolltext>> GetAttachmentsB(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression, bool favoritesOnly);
        public Task<List<MediaTerminVolltext>> GetAttachmentsS(ExpressionStarter<MediaTerminVolltext> termsExpression, ExpressionStarter<MediaTerminVolltext> expression);
        /// <summary>
        /// Unlike the other searches, the two predicates here target different types: NewsVolltext
        /// for the terms and NewsItem for the rest. The result is a list of NewsItem.
        /// </summary>
        public Task<List<NewsItem>> GetNewsDownloads(ExpressionStarter<NewsVolltext> termsExpression, ExpressionStarter<NewsItem> expression, bool favoritesOnly);
        public Task<List<AnnotationMedia>> GetAnnotationsDokument(ExpressionStarter<AnnotationMedia> termsExpression, ExpressionStarter<AnnotationMedia> expression);
        /// <summary>
        /// Messages come back as MessageChannel records, in a private and a shared variant.
        /// </summary>
        public Task<List<MessageChannel>> GetMessagesPrivate(ExpressionStarter<MessageChannel> termsExpression, ExpressionStarter<MessageChannel> expression);
        public Task<List<MessageChannel>> GetMessagesShared(ExpressionStarter<MessageChannel> termsExpression, ExpressionStarter<MessageChannel> expression);
        /// <summary>
        /// These three variants, private, shared and faction, all return AnnotationTopTermin, while
        /// the document annotations above use AnnotationMedia.
        /// </summary>
        public Task<List<AnnotationTopTermin>> GetAnnotationsPrivate(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression);
        public Task<List<AnnotationTopTermin>> GetAnnotationsShared(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression);
        public Task<List<AnnotationTopTermin>> GetAnnotationsFaction(ExpressionStarter<AnnotationTopTermin> termsExpression, ExpressionStarter<AnnotationTopTermin> expression);
    }
}
