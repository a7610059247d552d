/*
 * Declares DecryptMedia, which returns a string for a Media record, and a method that deletes temp
 * files.
 */
using QUANOLIO_RICH.Models.dao;

namespace QUANOLIO_RICH.Services
{
    public interface ITempFileService
    {
        string DecryptMedia(Media media);

        void DeleteTempFiles();
    }
}
