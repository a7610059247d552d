/*
 * Pairs a NewsItem, exposed as News, with a Volltextindex; both properties accept null.
 */
using QUANOLIO_RICH.Models.dao;
using System.Diagnostics.CodeAnalysis;

namespace QUANOLIO_RICH.Providers
{
    public class NewsVolltext
    {
        [AllowNull]
        public NewsItem News { get; set; }
        [AllowNull]
        public Volltextindex Volltextindex { get; set; }
    }
}
