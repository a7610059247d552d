namespace QUANOLIO_RICH.Utils
{
    /// <summary>
    /// The oldest server versions that offer a feature (the older SC.RIMVersions, joined by the
    /// ones the newer code asks for).
    /// </summary>
    public static class MinimalRimVersions
    {
        public static readonly S24Version DATAPROTECTION_2022 = new("5.1.5");
        public static readonly S24Version NEWS_INCREMENTAL_RIMVERSION_2023 = new("24.1.0");
        public static readonly S24Version NEWS_MULTICATEGORY_RIMVERSION_2025 = new("25.1.0");
        public static readonly S24Version NEW_PASSWORD_RESET = new("25.1.0");
    }
}
