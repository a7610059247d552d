using LibData.classes.zendeno;

namespace LibData.classes.Providers {
    public class RichDbContextProvider {
        public static ZendeNoDbContextProvider Provider = new ProductionContextProvider();
        /// <summary>
        /// Goes through the static Provider so a different ZendeNoDbContextProvider can be assigned
        /// in its place.
        /// </summary>
        public static RichDbContextBase CreateContext() {
            return Provider.CreateContext();
        }
    }

    public class ProductionContextProvider : ZendeNoDbContextProvider {
        public RichDbContextBase CreateContext() {
            return new RichDbContext();
        }

        /// <summary>
        /// Opens a context with the key from SetDbPassword, so that must be set first.
        /// </summary>
        public void UpdateOrCreate() {
            RichDbContext.UpdateOrCreate();
        }

        public void SetDbPassword(string password) {
            RichDbContext.DbPassword = password;
        }
    }
}
