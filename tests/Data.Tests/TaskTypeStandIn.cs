// Stand-in for QUANOLIO_RICH.BackgroundServices.Tasks.TaskType, declared in TaskBase.cs (which
// cannot be compiled alone). Dropped by the csproj as soon as TaskType.cs exists on its own.
namespace QUANOLIO_RICH.BackgroundServices.Tasks;

public enum TaskType
{
    GetToTask, DownloadMediaTask, CreateTextindexTask, DownloadVorgangTask, CheckMediasTask, CommitAnnotationTask,
    DeleteAnnotationTask, SynchronizeAnnotationsTask, DownloadAktenTask, DownloadGruppenTask, DownloadToListTask,
    DownloadNewsTask, DownloadSystemgroupsTask, PostChannelTask, PostMessageTask, PatchMessageTask, DeleteMessageTask
}
