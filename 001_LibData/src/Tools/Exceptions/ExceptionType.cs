/*
 * Six failure categories; the first, WebserviceConnection, is the default value.
 */
namespace LibData.Tools.Exceptions
{
    public enum ExceptionType
    {
        WebserviceConnection,
        WebserviceLogin,
        DatabaseUpdate,
        DownloadDocuments,
        Login,
        Settings
    }
}
