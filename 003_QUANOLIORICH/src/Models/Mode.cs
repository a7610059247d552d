namespace QUANOLIO_RICH.Models
{
    /// <summary>
    /// How the color picker button behaves.
    /// </summary>
    public enum Mode
    {
        Normal,      // Zeigt den Color-Picker als normalen Button ohne Aufklappfunktion
        Markable,    // Ermöglicht das Klicken auf den Button und das Aufklappen des Color-Pickers sowie das Markieren von Texten
        Clickable    // Ermöglicht das Klicken auf den Button und das Aufklappen des Color-Pickers ohne Texte zu markieren
    }
}
