/*
 * Declares three parallel menu groups: public, private and faction. Each group has an existence
 * check, a headline string and a list of string pairs.
 */
using System;
using System.Collections.Generic;

namespace QUANOLIO_RICH.Providers
{
    public interface IRimMenuProvider
    {
        bool HasPublicFunctions();
        bool HasPrivateFunctions();
        bool HasFactionFunctions();
        string GetHeadlinePublicFunctions();
        string GetHeadlinePrivateFunctions();
        string GetHeadlineFactionFunctions();

        List<Tuple<string, string>> GetPublicFunctions();
        List<Tuple<string, string>> GetPrivateFunctions();
        List<Tuple<string, string>> GetFactionFunctions();
    }
}
