/*
 * Second client contract with two calls, checking an app server and sending feedback, each taking
 * an untyped object.
 */
using Newtonsoft.Json;
using RimHttpClient.Models;
using RimHttpClient.Models.Feedback;

namespace RimHttpClient
{
    public interface IS24HttpClient
    {
        Task<CheckAppServerModel> CheckAppServer(object post);
        Task<SendFeedbackModel> SendFeedback(object information);
    }
}
