/*
 * Builds German count phrases from localized strings, such as an article plus a singular noun for
 * one item, or a spelled-out number plus a plural noun for two to twelve. FormatNumber picks the
 * wording from the count, grammatical gender and case. WithAttachmentsText uses it to phrase a
 * media item's attachment count as a leading-space fragment to append to other text.
 */
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;

namespace QUANOLIO_RICH.Utils
{
    public class LinguisticUtils
    {
	    private readonly IStringsProvider Strings;

	    public LinguisticUtils(IStringsProvider strings)
	    {
		    Strings = strings;
	    }

        /// <summary>
        /// Zero gives the lowercased None string plus the plural, and one gives an article plus the
        /// singular. Counts 2 to 12 use spelled-out number strings; any other value, negatives
        /// included, uses its digits, so 13 gives "13" plus a space and the plural. An empty plural
        /// adds no trailing space.
        /// </summary>
        public string FormatNumber(int number, string singular, string plural, Gender gender, LingCase lingCase)
        {
            string ret = "";

            switch (number)
            {
                case 0:
                    return Strings.GetString("None").ToLower() + (plural != string.Empty ? " "+plural : string.Empty);
                case 1:
                    // For one item, the article key depends on gender and case. The masculine
                    // branch sends every case other than nominative, genitive and dative to the
                    // accusative form.
                    if (gender == Gender.MALE)
                    {
                        switch (lingCase)
                        {
                            case LingCase.NOMINATIV:
                                ret = Strings.GetString("ein");
                                break;
                            case LingCase.GENITIV:
                                ret = Strings.GetString("eines");
                                break;
                            case LingCase.DATIV:
                                ret = Strings.GetString("einem");
                                break;
                            default:
                                ret = Strings.GetString("einen");
                                break;
                        }
                    }
                    else if(gender == Gender.FEMALE) {
                        switch (lingCase)
                        {
                            case LingCase.NOMINATIV:
                            case LingCase.AKKUSATIV:
                                ret = Strings.GetString("eine");                                
                                break;
                            case LingCase.GENITIV:
                            case LingCase.DATIV:
                                ret = Strings.GetString("einer");
                                break;
                        }
                       
                    } else {
                        // Every other gender takes the neuter forms, which share nominative and
                        // accusative.
                        switch (lingCase)
                        {                            
                            case LingCase.NOMINATIV:
                            case LingCase.AKKUSATIV:
                                ret = Strings.GetString("ein");
                                break;
                            case LingCase.GENITIV:
                                ret = Strings.GetString("eines");
                                break;
                            case LingCase.DATIV:
                                ret = Strings.GetString("einem");
                                break;
                        }
                    }
                    // A blank or whitespace-only singular is skipped so no dangling space is
                    // added. The count-one path returns here without the plural.
                    if ((singular != null) && (singular.Trim().Length > 0))
                    {
                        ret += (singular != string.Empty ? " "+singular : string.Empty);
                    }
                    return ret;
                case 2:
                    ret = Strings.GetString("NummerZwei");
                    break;
                case 3:
                    ret = Strings.GetString("NummerDrei");
                    break;
                case 4:
                    ret = Strings.GetString("NummerVier");
                    break;
                case 5:
                    ret = Strings.GetString("NummerFuenf");
                    break;
                case 6:
                    ret = Strings.GetString("NummerSechs");
                    break;
                case 7:
                    ret = Strings.GetString("NummerSieben");
                    break;
                case 8:
                    ret = Strings.GetString("NummerAcht");
                    break;
                case 9:
                    ret = Strings.GetString("NummerNeun");
                    break;
                case 10:
                    ret = Strings.GetString("NummerZehn");
                    break;
                case 11:
                    ret = Strings.GetString("NummerElf");
                    break;
                case 12:
                    ret = Strings.GetString("NummerZwoelf");
                    break;
                default:
                    ret += number.ToString();
                    break;
            }
            // Counts of two and above, and counts outside 0 to 12, end here with the plural
            // appended after a space.
            return ret + (plural != string.Empty ? " "+plural : string.Empty);
        }

        /// <summary>
        /// Returns an empty string for a null item, a null attachment list or no attachments, so
        /// callers can append the result unconditionally. Three attachments yield a space, the mit
        /// string, a space, the NummerDrei string, a space and the Anlagen string. One attachment
        /// uses the feminine dative article and the Anlage string.
        /// </summary>
        public string WithAttachmentsText(Media parent)
        {
            if ((parent != null) && (parent.Anlagen != null) &&
                (parent.Anlagen.Count > 0))
            {
                return " " + Strings.GetString("mit") + " " +
                       FormatNumber(parent.Anlagen.Count, Strings.GetString("Anlage"), Strings.GetString("Anlagen"),
                           Gender.FEMALE, LingCase.DATIV);
            }

            return "";
        }
    }
}
