/*
 * Exception that carries an HTTP status plus either a reason phrase or a response model, depending
 * on the constructor used; the other keeps its default of empty string or null. Neither
 * constructor passes a message to the base Exception, so Message stays the framework's generic
 * text.
 */
using RimHttpClient.Models;
using System.Net;

namespace RimHttpClient.Exceptions
{
    public class RimException : Exception
    {
        public ResponseModel? ResponseModel { get; set; } = default;

        public HttpStatusCode StatusCode { get; set; }

        public string ReasonPhrase { get; set; } = string.Empty;

        public RimException(HttpStatusCode statusCode, string reasonPhrase)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }

        public RimException(HttpStatusCode statusCode, ResponseModel responseModel)
        {
            StatusCode = statusCode;
            ResponseModel = responseModel;
        }
    }
}
