/*
 * Async client contract for checking an app server and sending feedback, both taking untyped
 * object payloads.
 */
using System.Threading.Tasks;
using LibData.classes.tools.models;

namespace LibData.classes.tools
{
    public interface IS24HttpClient
    {
        Task<CheckAppServerModel> CheckAppServer(object post);
        Task<SendFeedbackModel> SendFeedback(object information);
    }
}
