/*
 * Keeps passwords in memory, keyed by a type string plus an integer id. Adding for an existing
 * pair replaces the old entry, and looking up an unknown pair returns an empty string. The
 * media-id shortcuts always use the type "pdf". Nothing is persisted, and clearing drops every
 * entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.Cache;

/// <summary>
/// The PDF passwords are kept under the type "pdf".
/// </summary>
public class PdfPasswordCache : IPdfPasswordCache
{
    #region Properties and Variables
    /// <summary>
    /// Searched linearly; AddPassword keeps at most one entry per type and id pair.
    /// </summary>
    private List<DocumentPassword> Passwords;
    #endregion

    #region Constructor and Methods
    public PdfPasswordCache()
    {
        Passwords = new List<DocumentPassword>();
    }

    public void AddPassword(string typ, int id, string password)
    {
        // Example: SetPassword(7, "a") followed by SetPassword(7, "b") removes the first entry, so
        // GetPassword(7) then returns "b".
        var existing = Passwords.Where(pw => pw.Typ == typ && pw.Id == id).FirstOrDefault();

        if (existing != null) Passwords.Remove(existing);

        Passwords.Add(new DocumentPassword(typ, id, password));
    }

    public string GetPassword(string typ, int id)
    {
        var pw = Passwords.Where(pw => pw.Typ == typ && pw.Id == id).FirstOrDefault();
        // Callers cannot tell a missing entry from a stored empty password.
        if (pw == null) return string.Empty;
        return pw.Password;
    }

    public void Clear()
    {
        Passwords.Clear();
    }

    public string GetPassword(int mediaId) => GetPassword("pdf", mediaId);
    public void SetPassword(int mediaId, string password) => AddPassword("pdf", mediaId, password);
    public void ClearCache() => Clear();

    private class DocumentPassword
    {
        public string Typ { get; set; }
        public int Id { get; set; }
        public string Password { get; set; }

        public DocumentPassword(string typ, int id, string password)
        {
            Typ = typ;
            Id = id;
            Password = password;
        }
    }
    #endregion
}
