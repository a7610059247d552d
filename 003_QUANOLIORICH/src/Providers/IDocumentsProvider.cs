/*
 * Declares storage of document bytes. A document is keyed either by a typ string with an id or by
 * a Media record, and can be written, read as a stream, checked for and deleted.
 */
using QUANOLIO_RICH.Models.dao;
using System.IO;

namespace QUANOLIO_RICH.Providers
{
    public interface IDocumentsProvider
    {
        void WriteDocument(string typ, int id, byte[] bytes);
        Stream ReadDocument(Media media);
        Stream ReadDocument(string typ, int id);
        bool DocumentExists(Media media);
        bool DocumentExists(string typ, int id);
        void DeleteDocument(Media media);
        void DeleteDocument(string typ, int id);
        void DeleteUnrefFilesOfType(string typ, string folder);
    }
}
