using System.Collections.Generic;
using System.Linq;

namespace QUANOLIO_RICH.classes.Cache;

internal class DocumentPasswordCache
{
    #region Properties and Variables
    private List<DocumentPassword> Passwords;
    #endregion

    #region Constructor and Methods
    public DocumentPasswordCache()
    {
        Passwords = new List<DocumentPassword>();
    }

    public void AddPassword(string typ, int id, string password)
    {
        var del = Passwords.Where(pw => pw.Typ == typ && pw.Id == id).FirstOrDefault();

        if (del != null) Passwords.Remove(del);

        Passwords.Add(new DocumentPassword(typ, id, password));
    }

    public string GetPassword(string typ, int id)
    {
        var pw = Passwords.Where(pw => pw.Typ == typ && pw.Id == id).FirstOrDefault();
        if (pw == null) return string.Empty;
        return pw.Password;
    }

    public void Clear()
    {
        Passwords.Clear();
    }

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
