/*
 * Carries the outcome of a middleware step: a success flag, plus an optional numeric code and a
 * notice title and text.
 */
using LibData;
using LibData.zendeNo.Keno;
using LibData.Twofast;
using QUANOLIO_RICH.classes.Middleware.OAuth;

namespace QUANOLIO_RICH.classes.Middleware
{
    public class MiddlewareResult
    {
        public bool Success;
        /// <summary>
        /// Stays -1 whenever a constructor that takes no code is used.
        /// </summary>
        public int Code = -1;
        public string NoticeTitle = string.Empty;
        public string Notice = string.Empty;

        public MiddlewareResult()
        {
        }
        public MiddlewareResult(bool success)
        {
            Success = success;
        }
        public MiddlewareResult(bool success, int code, string noticeTitle, string notice)
        {
            Success = success;
            Code = code;
            NoticeTitle = noticeTitle;
            Notice = notice;
        }
    }
}
