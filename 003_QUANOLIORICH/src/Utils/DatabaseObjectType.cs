namespace QUANOLIO_RICH.Utils
{
    /// <summary>
    /// Origin types (TypHerkunft) of the stored objects that notes, chats and files refer to.
    /// </summary>
    public enum DatabaseObjectType
    {
        DBO_TERMIN = 100,
        DBO_CHANNEL = 102,
        DBO_SITZUNG = 200,
        DBO_ITSITZUNG = 205,
        DBO_TOP = 505,
    }
}
