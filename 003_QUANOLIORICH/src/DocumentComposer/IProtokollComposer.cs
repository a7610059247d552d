/*
 * Composes a Media from a niederschrift Media and an optional Top list.
 */
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;

namespace QUANOLIO_RICH.DocumentComposer
{
    public interface IProtokollComposer
    {
        Media ComposeProtokoll(Media niederschrift, List<Top> tops = null);
    }
}
