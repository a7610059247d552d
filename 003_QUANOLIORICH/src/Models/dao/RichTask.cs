using System.ComponentModel.DataAnnotations;
using QUANOLIO_RICH.BackgroundServices.Tasks;

namespace QUANOLIO_RICH.Models.dao;

/// <summary>
/// Task which is stored in the database
/// </summary>
public class RichTask()
{
    /// <summary>
    /// Parameters values are stored as object, so their types after reloading depend on how the
    /// dictionary is persisted.
    /// </summary>
    [Key] public int Id { get; set; }

    public Dictionary<string, object> Parameters { get; set; } = [];

    public TaskType Type { get; set; }

    /// <summary>
    /// Number of attempts
    /// </summary>
    public int Attempts { get; set; }

    /// <summary>
    /// true if task is done
    /// </summary>
    public bool Done { get; set; }

    /// <summary>
    /// Together with Attempts, this records when the task was last tried.
    /// </summary>
    public DateTime LastAttempt { get; set; }
}
