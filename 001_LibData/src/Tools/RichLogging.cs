using LibData.classes.dao;
using LibData.classes.Providers;

namespace LibData.Tools
{
    public class RichLogging
    {
        /// <summary>
        /// add a log entry in the Rich database
        /// </summary>
        /// <param name="msg">the message text</param>
        /// <param name="success">success (normal entry) or failure</param>
        public static void Write(string msg, bool success)
        {
            // Failures are also sent to the file log, which only records them when Level is Debug.
            // Every call adds a database row.
            if (!success)
            {
                Logging.Debug(msg);
            }
            using (var db = RichDbContextProvider.CreateContext())
            {
                db.RichLogs.Add(new RichLog(msg, success));
                db.SaveChanges();
            }
        }

    }
}
