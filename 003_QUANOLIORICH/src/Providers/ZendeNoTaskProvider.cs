/*
 * Declares storage of background tasks. It supports adding a RichTask, listing tasks of one
 * TaskType as TaskBase, marking a task done by id, adding attempts, removing done tasks, and
 * checks by type, HasRichTasksWithoutDocs or parameter dictionary.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Providers
{
    public interface ZendeNoTaskProvider
    {
        bool HasRichTasks();
        bool HasRichTasks(TaskType type);
        bool HasRichTasksWithoutDocs();
        List<TaskBase> GetTasks(TaskType type);
        void AddTask(RichTask task);
        void MarkTaskAsDone(int id);
        void AddAttemptToTask(int id);
        void RemoveDoneTasks();
        bool HasTaskWithParameters(TaskType type, Dictionary<string, object> parameters);
    }
}
