/*
 * Keeps a persistent queue of background jobs in the RichTasks table and runs them by type.
 * AddTask turns parameters into a 'key=value#key=value' string and inserts or refreshes a matching
 * row. ProcessTasks walks the job types in enum order and calls Process. Process loads the pending
 * rows of one type and turns each into a task object by its numeric action. It then runs them one
 * by one or, for two types, as one merged batch, and writes completion or errors back to the rows.
 * A lazily created static instance holds the stop flag, the type being processed and an in-memory
 * list of queued types that HasRecentTasks reports.
 */
using LibData.classes.dao;
using LibData.classes.exceptions;
using LibData.classes.zendeno;
using LibData.classes.models;
using LibData.classes.Providers;
using LibData.services.network_dependent;
using LibData.services.network_dependent.FilesContents;
using LibData.services.offline;
using LibData.Tools;
using LibData.Tools.Crypt;
using RimHttpClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace LibData.Service
{
    public class TasksManager
    {
        /// <summary>
        /// Lazily created single instance; every public static method except RemoveInstance calls
        /// CreateInstance first, and RemoveInstance sets it to null so the next call builds a fresh
        /// one that purges and reloads from the database.
        /// </summary>
        private static TasksManager Tm;
        /// <summary>
        /// Once true it stays true for this instance: ProcessTasks returns at once and the loops in
        /// Process end at their next check.
        /// </summary>
        private bool IsStopped = false;
        /// <summary>
        /// Job types queued or still unfinished since this instance was built; may hold the same
        /// type several times, and Process removes a type's entries only when none of its jobs
        /// failed in that run.
        /// </summary>
        private readonly List<TaskType> RecentTasks;
        /// <summary>
        /// Type that Process works on; ProcessTasks sets it before each Process call because
        /// Process takes no argument.
        /// </summary>
        private TaskType CurrentType;

        /// <summary>
        /// Values are stored as integers in RichTask.Action and matched by Process, partly through
        /// the literals 5, 6, 20, 21 and 45, so existing numbers must not change; unnumbered
        /// members continue from the previous one, e.g. UpdateTops is 21 and SetNews 61.
        /// Enum.GetValues yields them in ascending numeric order, which is the order ProcessTasks
        /// runs them.
        /// </summary>
        public enum TaskType
        {
            CheckDocuments = 5,
            CheckAttachments,
            DownloadDocument = 11,
            DownloadAttachment,
            DownloadMedia = 15,
            DownloadVorgang = 17,
            UpdateTermin = 20,
            UpdateTops,
            SynchronizeAnnotations = 32,
            CommitAnnotation,
            DeleteAnnotation,
            DownloadAkten = 40,
            DownloadGruppen,
            DownloadToList = 45,
            DownloadNews,
            DownloadSystemgroups = 50,
            PostChannel,
            PostMessage,
            PatchMessage,
            DeleteMessage,
            SetNewItem = 60,
            SetNews
        }

        /// <summary>
        /// Builds the instance from the database: rows whose Done time is earlier than now are
        /// deleted, then the types of all rows still without Done are loaded into RecentTasks. Any
        /// failure is only logged, leaving RecentTasks empty or partly filled.
        /// </summary>
        private TasksManager()
        {
            RecentTasks = new List<TaskType>();
            try
            {
                RichTask[] tasks;
                using (RichDbContextBase db = RichDbContextProvider.CreateContext())
                {
                    db.RichTasks.RemoveRange(db.RichTasks.Where(t => t.Done < DateTime.Now));
                    db.SaveChanges();
                    tasks = db.RichTasks.Where(t => t.Done == null).ToArray();
                }
                foreach (RichTask task in tasks)
                {
                    // Action is parsed through its decimal string, e.g. 20 becomes UpdateTermin; a
                    // number with no named member still parses to that numeric value.
                    TaskType type = (TaskType)Enum.Parse(typeof(TaskType), task.Action.ToString());
                    RecentTasks.Add(type);
                }
            }
            catch (Exception e)
            {
                Logging.Debug($"TaskManager: Alte Tasks entfernen: {e.Message}");
            }
        }

        /// <summary>
        /// create an instance of this manager
        /// </summary>
        private static void CreateInstance(bool forceNew = false)
        {
            // With forceNew the old instance is flagged stopped before a new one replaces it;
            // without it an existing instance is kept as is.
            if (Tm == null || forceNew)
            {
                if (Tm != null)
                    Tm.IsStopped = true;
                Tm = new TasksManager();
            }
        }

        public static void RemoveInstance()
        {
            Tm = null;
        }

        /// <summary>
        /// add a new task to ly in the queue
        /// </summary>
        /// <param name="type">the processing method to use</param>
        public static void AddTask(TaskType type)
        {
            // Queues the type with no info text and an empty parameter string.
            TasksManager.AddTask(type, null);
        }

        /// <summary>
        /// add a new task to ly in the queue
        /// </summary>
        /// <param name="type">the processing method to use</param>
        /// <param name="s">some parameters like 'id=2'</param>
        public static void AddTask(TaskType type, string info, params string[] s)
        {
            // Each 'key=value' argument becomes a dictionary entry, e.g. 'id=7' gives id → 7;
            // arguments without '=' are ignored, text after a second '=' is dropped, and a
            // repeated key makes Dictionary.Add throw.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string t in s)
            {
                if (t.Contains("="))
                {
                    string[] t2 = t.Split('=');
                    parameters.Add(t2[0], t2[1]);
                    // An empty value such as 'id=' cancels the whole call, so nothing is queued.
                    if (t2[1].Length == 0)
                        return;
                }
            }

            TasksManager.AddTask(type, info, parameters);
        }

        /// <summary>
        /// add a new task to ly in the queue
        /// </summary>
        /// <param name="type">the processing method to use</param>
        /// <param name="parameters">some parameters like 'id=2'</param>
        public static void AddTask(TaskType type, string info, Dictionary<string, string> parameters)
        {
            CreateInstance();

            // Entries are joined as 'k1=v1#k2=v2' in the order the dictionary enumerates them, the
            // format GetParameters splits again; the same pairs in another order give another
            // string and therefore a separate row.
            string paramsString = string.Empty;
            foreach (string key in parameters.Keys)
            {
                if (paramsString.Length > 0)
                    paramsString += "#";
                paramsString += key + "=" + parameters[key];
            }

            using (RichDbContextBase db = RichDbContextProvider.CreateContext())
            {
                // Reuses an unfinished row with the same action and parameter string that still
                // has attempts left; SingleOrDefault throws if more than one such row exists. A
                // row that already failed three times is not matched, so a fresh row is created
                // beside it.
                RichTask task = db.RichTasks.SingleOrDefault(t => t.Action == Convert.ToInt32(type) && t.Parameters == paramsString && t.Attempts < 3 && t.Done == null);
                if (task == null)
                {
                    task = new RichTask();
                    task.Action = Convert.ToInt32(type);
                    task.Parameters = paramsString;
                }

                // A null info keeps the text a reused row already has.
                if(info != null)
                    task.InfoText = info;

                // Resetting Date moves the job to the end of the oldest-first order in Process,
                // and resetting Attempts gives it three new tries.
                task.Date = DateTime.Now;
                task.Attempts = 0;
                db.RichTasks.Update(task);

                db.SaveChanges();
            }

            // Added even when an existing row was reused, so the list can hold the type several
            // times.
            Tm.RecentTasks.Add(type);
        }

        /// <summary>
        /// Deletes the queue row with the given id whatever its state.
        /// </summary>
        public static void DropTask(int taskId)
        {
            CreateInstance();

            using (RichDbContextBase db = RichDbContextProvider.CreateContext())
            {
                db.RichTasks.Remove(db.RichTasks.SingleOrDefault(t => t.Id == taskId));
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Without a type, runs each type that HasTasks reports as pending, in ascending enum
        /// value, checking the stop flag before each; with a type, calls Process for it directly
        /// without asking HasTasks. Types run one after another because each Process is awaited.
        /// </summary>
        public static async Task ProcessTasks(TaskType? type = null)
        {
            CreateInstance();

            // After Stop, every later call returns here until RemoveInstance lets a fresh instance
            // be created.
            if (Tm.IsStopped)
                return;
            if (type == null)
            {
                foreach (TaskType t in Enum.GetValues(typeof(TaskType)))
                {
                    if (Tm == null || Tm.IsStopped)
                        return;
                    if (!HasTasks(t))
                        continue;
                    Tm.CurrentType = t;
                    await Process();
                }
                return;
            }
            Tm.CurrentType = type.Value;

            await Process();
        }

        /// <summary>
        /// Reads the Termin id from the task's 'id' parameter and returns that Termin's begin, or
        /// DateTime.MinValue when the dictionary has no such id; a parameter string without 'id'
        /// makes the indexer throw.
        /// </summary>
        public static DateTime GetTerminBeginnOfTask(Dictionary<int, DateTime> datesDict, RichTask task)
        {
            int terminId = Convert.ToInt32(GetParameters(task.Parameters)["id"]);
            if (!datesDict.ContainsKey(terminId))
                return DateTime.MinValue;

            return datesDict[terminId];
        }

        /// <summary>
        /// Works in two phases on all pending rows of CurrentType: first each row becomes a task
        /// object chosen by its Action, then the objects run. SetNewItem and DownloadVorgang rows
        /// are merged into one call whose outcome is written to all their rows; every other type
        /// runs row by row. At the end CurrentType is removed from RecentTasks unless a failure was
        /// recorded for it.
        /// </summary>
        private static async Task Process()
        {
            // Types with a failure in this run; they stay in RecentTasks at the end.
            List<TaskType> failedTasks = new List<TaskType>();
            List<ATask> newTasks = new List<ATask>();
            using (RichDbContextBase db = RichDbContextProvider.CreateContext())
            {
                // Pending means no Done time and fewer than three attempts; oldest Date comes
                // first.
                RichTask[] tasks = db.RichTasks.Where(t => t.Action == Convert.ToInt32(Tm.CurrentType) && t.Done == null && t.Attempts < 3).OrderBy(t => t.Date).ToArray();

                // Sonderfall: Termintops sollen in der Reihenfolge heute, zukünftige, vergangene abgearbeitet werden
                if (tasks.Length > 0 && Tm.CurrentType == TaskType.UpdateTops)
                {
                    // Begin times are read once for all Termine so the three groups need no
                    // further queries. Example: Termine today, tomorrow, in a week, yesterday and
                    // last month are ordered today, tomorrow, in a week, yesterday, last month; a
                    // row whose Termin is unknown gets DateTime.MinValue and lands at the very
                    // end.
                    var datesDict = db.Termine.ToDictionary(t => t.Id, t => t.Beginn);
                    List<RichTask> tasksList = new List<RichTask>();
                    // Today's group keeps the oldest-Date order from the query.
                    tasksList.AddRange(tasks.Where(r => GetTerminBeginnOfTask(datesDict, r).Date == DateTime.Today));
                    tasksList.AddRange(tasks.Where(r => GetTerminBeginnOfTask(datesDict, r).Date > DateTime.Today).OrderBy(r => GetTerminBeginnOfTask(datesDict, r)));
                    tasksList.AddRange(tasks.Where(r => GetTerminBeginnOfTask(datesDict, r).Date < DateTime.Today).OrderByDescending(r => GetTerminBeginnOfTask(datesDict, r)));
                    tasks = tasksList.ToArray();
                }

                // Position of the row in the sorted list, handed together with the total count to
                // DownloadMediaTask.
                int i = 0;
                foreach (RichTask rTask in tasks)
                {
                    // A required key absent from the parameters makes the indexer throw out of
                    // Process, since this phase has no handler.
                    Dictionary<string, string> parameters = GetParameters(rTask.Parameters);
                    // Rows whose Action has no case here get no task object and stay untouched in
                    // this run.
                    switch (rTask.Action)
                    {
                        // 5 and 6 are CheckDocuments and CheckAttachments, which share one task
                        // class.
                        case 5:
                        case 6:
                            newTasks.Add(new CheckMediasTask(DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.DownloadMedia:
                            // Needs 'typ' and 'id'; the static Encryptor is passed with whatever
                            // value it holds now, as for UpdateTermin and DownloadToList below.
                            newTasks.Add(new DownloadMediaTask(parameters["typ"], Convert.ToInt32(parameters["id"]), Encryptor, DependencyContainer.Providers, rTask, i, tasks.Length));
                            break;

                        case (int)TaskType.DownloadVorgang:
                            // An 'isidtop' that is present and nonzero puts the id into the first
                            // list, otherwise into the second; the other list stays empty.
                            bool isTop = parameters.Keys.Contains("isidtop") && Convert.ToInt32(parameters["isidtop"]) != 0;
                            int idDownloadVorgang = Convert.ToInt32(parameters["id"]);
                            if (isTop)
                                newTasks.Add(new DownloadVorgangTask(new List<int> { idDownloadVorgang }, new List<int>(), DependencyContainer.Providers, rTask));
                            else
                                newTasks.Add(new DownloadVorgangTask(new List<int>(), new List<int> { idDownloadVorgang }, DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.UpdateTermin:
                            int id2 = Convert.ToInt32(parameters["id"]);
                            newTasks.Add(new UpdateTerminTask(id2, Encryptor, DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.UpdateTops:
                            int tid = Convert.ToInt32(parameters["id"]);
                            newTasks.Add(new UpdateTopsTask(tid, DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.SynchronizeAnnotations:
                            newTasks.Add(new SynchronizeAnnotationsTask(DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.CommitAnnotation:
                            newTasks.Add(new CommitAnnotationTask(parameters["idrich"], DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.DeleteAnnotation:
                            newTasks.Add(new DeleteAnnotationTask(parameters["idrich"], DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.DownloadNews:
                            newTasks.Add(new DownloadNewsTask(DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.DownloadAkten:
                            newTasks.Add(new DownloadAktenTask(DependencyContainer.Providers, rTask));
                            break;
                        case (int)TaskType.DownloadGruppen:
                            newTasks.Add(new DownloadGruppenTask(DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.DownloadToList:
                            newTasks.Add(new DownloadToListTask(Encryptor, DependencyContainer.Providers, rTask, Convert.ToInt32(parameters["id"])));
                            break;

                        case (int)TaskType.DownloadSystemgroups:
                            newTasks.Add(new DownloadSystemgroupsTask(DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.PostChannel:
                            newTasks.Add(new PostChannelTask(parameters, DependencyContainer.Providers, rTask));
                            break;
                        case (int)TaskType.PostMessage:
                            newTasks.Add(new PostMessageTask(parameters, DependencyContainer.Providers, rTask));
                            break;
                        case (int)TaskType.PatchMessage:
                            newTasks.Add(new PatchMessageTask(parameters, DependencyContainer.Providers, rTask));
                            break;
                        case (int)TaskType.DeleteMessage:
                            newTasks.Add(new DeleteMessageTask(parameters, DependencyContainer.Providers, rTask));
                            break;
                        case (int)TaskType.SetNewItem:
                            newTasks.Add(new SetNewItemTask(parameters, DependencyContainer.Providers, rTask));
                            break;

                        case (int)TaskType.SetNews:
                            newTasks.Add(new SetNewsItemTask(parameters, DependencyContainer.Providers, rTask));
                            break;
                    }

                    // A stop request ends building at the current row; the objects built so far
                    // still reach the phase below.
                    if (Tm == null || Tm.IsStopped)
                        break;
                    i = i + 1;
                }

                // The items of all SetNewItem rows go into one SetNewItemTask whose single outcome
                // decides every row: success sets Done on each, an exception stores its message
                // and time on each, and each row's Attempts becomes one more than its task
                // object's count either way.
                if (Tm.CurrentType == TaskType.SetNewItem)
                {
                    List<GetNewItemsModel> getNewItemsModels = new List<GetNewItemsModel>();
                    foreach (SetNewItemTask task in newTasks.Select(t => (t as SetNewItemTask)))
                    {
                        getNewItemsModels.AddRange(task.NewItems);
                    }
                    try
                    {
                        await new SetNewItemTask(getNewItemsModels, DependencyContainer.Providers).Process();

                        foreach (SetNewItemTask task in newTasks.Select(t => (t as SetNewItemTask)))
                        {
                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            dbTask.Done = DateTime.Now;
                            dbTask.Attempts = task.Attemps + 1;
                            db.SaveChanges();
                        }
                    }
                    catch (Exception e)
                    {
                        foreach (SetNewItemTask task in newTasks.Select(t => (t as SetNewItemTask)))
                        {
                            failedTasks.Add(TaskType.DownloadVorgang);
                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            dbTask.ErrorText = e.Message;
                            dbTask.LastAttempt = DateTime.Now;
                            dbTask.Attempts = task.Attemps + 1;
                            db.SaveChanges();
                        }
                    }
                }
                else if (Tm.CurrentType == TaskType.DownloadVorgang)
                {
                    // Ids from all DownloadVorgang rows are gathered into two lists and sent in
                    // one DownloadVorgangTask; as above, that one result is written to every row,
                    // and a failure keeps DownloadVorgang in RecentTasks.
                    List<int> SitzungIDs = new List<int>();
                    List<int> TopIDs = new List<int>();

                    foreach (DownloadVorgangTask task in newTasks.Select(t => (t as DownloadVorgangTask)))
                    {
                        SitzungIDs.AddRange(task.IdTops);
                        TopIDs.AddRange(task.IdSitzungs);
                    }
                    try
                    {
                        await new DownloadVorgangTask(SitzungIDs, TopIDs, DependencyContainer.Providers).Process();

                        foreach (DownloadVorgangTask task in newTasks.Select(t => (t as DownloadVorgangTask)))
                        {
                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            dbTask.Done = DateTime.Now;
                            dbTask.Attempts = task.Attemps + 1;
                            db.SaveChanges();
                        }
                    }
                    catch (Exception e)
                    {
                        foreach (DownloadVorgangTask task in newTasks.Select(t => (t as DownloadVorgangTask)))
                        {
                            failedTasks.Add(TaskType.DownloadVorgang);
                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            dbTask.ErrorText = e.Message;
                            dbTask.LastAttempt = DateTime.Now;
                            dbTask.Attempts = task.Attemps + 1;
                            db.SaveChanges();
                        }
                    }
                }
                else
                {
                    // Every other type runs one task at a time, so a failing row does not stop the
                    // rest; each outcome is saved in the finally block before the next task
                    // starts.
                    foreach (ATask task in newTasks)
                    {
                        try
                        {
                            await task.Process();
                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            dbTask.Done = DateTime.Now;
                            dbTask.Attempts = task.Attemps + 1;
                            // 20, 21 and 45 are UpdateTermin, UpdateTops and DownloadToList; their
                            // 'id' names a Termin, and the row is saved before the event is raised
                            // so listeners already see it done.
                            if (dbTask.Action == 21 || dbTask.Action == 20 || dbTask.Action == 45)
                            {
                                int terminId = Convert.ToInt32(GetParameters(dbTask.Parameters)["id"]);
                                db.SaveChanges();
                                Broadcaster.Raise_UpdatedTermin(terminId);
                            }
                        }
                        catch (Exception e)
                        {
                            // On a network error the server is probed once; if the probe also
                            // fails with a WebException the manager stops and the service worker
                            // restarts, and the loop ends at the stop check below. The current row
                            // is still recorded as failed.
                            if (e is WebException)
                            {
                                try
                                {
                                    await RimHttpClientProvider.GetClient().GetServerInformation();
                                }
                                catch (WebException)
                                {
                                    Stop();
                                    ServiceWorker.Restart();
                                }
                            }
                            Logging.LogException("Process Task Error", Logging.LogLevel.Debug, e);

                            // The type is kept in RecentTasks only if it is already listed there;
                            // the empty catch covers Tm having been set to null meanwhile.
                            try
                            {
                                TaskType failedTask = Tm.CurrentType;
                                if (Tm.RecentTasks.Contains(Tm.CurrentType))
                                    failedTasks.Add(failedTask);
                            }
                            catch { }

                            RichTask dbTask = db.RichTasks.SingleOrDefault(t => t.Id == task.TaskId);
                            // The message passes through Utils.Substring with a limit of 255
                            // before it is stored.
                            dbTask.ErrorText = Utils.Substring(e.Message, 255, true);
                            dbTask.LastAttempt = DateTime.Now;
                            // After the third failure the row no longer matches Process, HasTasks
                            // or the lookup in AddTask.
                            dbTask.Attempts = task.Attemps + 1;
                        }
                        finally
                        {
                            db.SaveChanges();
                        }
                        if (Tm == null || Tm.IsStopped)
                            break;
                    }
                }
            }

            // A copy is iterated because entries are removed; List.Remove drops one occurrence per
            // call, so each duplicate is removed, e.g. [UpdateTermin, UpdateTops, UpdateTermin]
            // after a clean UpdateTermin run becomes [UpdateTops].
            foreach (TaskType task in Tm.RecentTasks.ToArray())
            {
                if (Tm.CurrentType == null || Tm.CurrentType == task)
                {
                    if (!failedTasks.Contains(task))
                        Tm.RecentTasks.Remove(task);
                }
            }
        }


        /// <summary>
        /// check if any tasks are waiting in the queue for processing
        /// </summary>
        public static bool HasTasks(TaskType task)
        {
            // Checks for pending rows (no Done, fewer than three attempts) of one type; any
            // exception, such as an unreachable database, is logged and reported as false, so
            // ProcessTasks skips that type.
            try
            {
                CreateInstance();
                // The lock only serialises concurrent HasTasks calls; no other method here takes
                // it.
                lock (Tm)
                {
                    using (RichDbContextBase db = RichDbContextProvider.CreateContext())
                    {
                        var tasks = db.RichTasks.Where(t => t.Action == (int)task && t.Done == null && t.Attempts < 3).ToArray();
                        Logging.Debug("TaskManager.HasTasks: " + tasks.Length);
                        return tasks.Any();
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Debug("TaskManager.HasTasks: " + e.Message);
            }
            return false;
        }

        public static bool HasRecentTasks()
        {
            // Passing null selects the branch that asks whether RecentTasks has any entry at all.
            return HasRecentTasks(null);
        }

        /// <summary>
        /// True if any listed type is in RecentTasks; an empty array gives false.
        /// </summary>
        public static bool HasRecentTasks(params TaskType[] tasks)
        {
            CreateInstance();
            if (tasks == null)
                return Tm.RecentTasks.Count > 0;
            foreach (TaskType t in tasks)
            {
                if (Tm.RecentTasks.Contains(t))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits a string built by AddTask back into a dictionary, e.g. 'id=7#typ=x' gives id → 7
        /// and typ → x; null or empty yields an empty dictionary. Each '#'-separated part needs an
        /// '=', and a repeated key makes Add throw.
        /// </summary>
        public static Dictionary<string, string> GetParameters(string parameters)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (parameters != null && parameters.Length > 0)
            {
                foreach (string p in parameters.Split('#'))
                {
                    string[] v = p.Split('=');
                    result.Add(v[0], v[1]);
                }
            }
            return result;
        }

        /// <summary>
        /// stop a currently running process
        /// </summary>
        public static void Stop()
        {
            // An instance is created first if none exists, so a Stop before any other call still
            // blocks later processing.
            CreateInstance();
            Tm.IsStopped = true;
        }


        /// <summary>
        /// Schlüssel für die Verschlüsselung der Chiffren-Dateien
        /// </summary>
        public static ICrypt Encryptor;
    }
}
