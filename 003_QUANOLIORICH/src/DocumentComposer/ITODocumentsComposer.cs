/*
 * Composes one Media from an einladung Media, a Termin and a Top list.
 */
using QUANOLIO_RICH.Models.dao;
using System.Collections.Generic;

namespace QUANOLIO_RICH.DocumentComposer
{
    public interface ITODocumentsComposer
    {
        Media ComposeToMedias(Media einladung, Termin termin, List<Top> tops);
    }
}
