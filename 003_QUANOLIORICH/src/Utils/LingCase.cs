/*
 * Lists the four German grammatical cases, with NOMINATIV as the default value 0.
 */
namespace QUANOLIO_RICH.Utils
{
    public enum LingCase
    {
        NOMINATIV,
        AKKUSATIV,
        GENITIV,
        DATIV
    }
}
