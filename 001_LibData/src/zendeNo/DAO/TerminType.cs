namespace LibData.zendeNo.DAO
{
    /// <summary>
    /// Values of Termin.Idtermintyp that GetTermineTypen tells apart (the meetings filter reads 1
    /// for Gremien and 2 for Fraktionen).
    /// </summary>
    public enum TerminType
    {
        Gremium = 1,
        Fraktion = 2
    }
}
