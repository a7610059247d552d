/*
 * Returns a string for a decrypted Media and deletes temporary files.
 */
using LibData.zendeNo.DAO;

using RimHttpClient.Models;

namespace LibData.classes.tools
{
    public interface ITempFileManager
    {
        public string DecryptMedia(Media media);

        public void DeleteTempFiles();
    }
}
