/*
 * Holds a news item together with a Volltextindex entry as one object.
 */
using LibData.classes.dao;
using LibData.zendeNo.DAO;

namespace QUANOLIO_RICH.classes.Providers
{
    public class NewsVolltext
    {
        public NewsItem News { get; set; }
        public Volltextindex Volltextindex { get; set; }
    }
}
