/*
 * Exception that carries a server ResponseModel and HTTP details. Only the second constructor sets
 * ResponseModel; StatusCode and ReasonPhrase must be set through their properties.
 */
using LibData.classes.tools.models;
using System;
using System.Net;

namespace LibData.classes.exceptions
{
    public class RimException : Exception
    {
        public ResponseModel ResponseModel { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string ReasonPhrase { get; set; }

        public RimException()
        {
        }

        public RimException(ResponseModel responseModel)
        {
            ResponseModel = responseModel;
        }
    }
}
