/*
 * Reverses a character-substitution encoding of stored passwords. Only inputs of exactly 16 or 32
 * characters are decoded, and 16-character ones use the shorter alphabet; any other length is
 * returned unchanged.
 */
using System;

namespace LibData.Tools
{
    public class Code
    {
        /// <summary>
        /// decode Kennwort
        /// </summary>
        /// <param name="strKennwort">Kennwort</param>
        /// <returns>decoded Kennwort</returns>
        public static string KennwortEntschluesseln(string strKennwort)
        {
            string ret;

            string strErgebnis = "";
            string strZeichenliste;


            if (strKennwort.Length == 16)
            {
                // weniger Zeichen sind bei einigen RIM-Datenbanken gültig
                strZeichenliste = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzöüäÖÜÄß-";
            }
            else
            {
                strZeichenliste = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzöüäÖÜÄß-+*#'_.:,;<>!\"§$%&/()=?";
            }
            if (strKennwort.Length == 16 || strKennwort.Length == 32)
            {
                int i;
                string tmp;

                int intSchritt = 100;

                for (i = 1; i <= strKennwort.Length; i++)
                {
                    // Each character is shifted back inside the alphabet by a running step and
                    // wrapped by adding the alphabet length until the index is non-negative; the
                    // step starts at 100 and grows by the code of every decoded character, so each
                    // result depends on all earlier ones.
                    int pos = strZeichenliste.IndexOf(strKennwort[i - 1]) - intSchritt;
                    while (pos < 0) pos += strZeichenliste.Length;
                    tmp = strZeichenliste.Substring(pos, 1);
                    strKennwort = strKennwort.Substring(0, i - 1) + tmp + strKennwort.Substring(i, strKennwort.Length - i);
                    intSchritt += Convert.ToInt32(tmp[0]);
                }
                // The text after the first '-' is kept (all of it when there is none, since
                // IndexOf gives -1) and then reversed character by character.
                strKennwort = strKennwort.Substring(strKennwort.IndexOf("-") + 1);
                for (i = 1; i <= strKennwort.Length; i++)
                {
                    strErgebnis = strKennwort.Substring(i - 1, 1) + strErgebnis;

                }
                ret = strErgebnis;

            }
            else
            {
                ret = strKennwort;

            }
            return ret;
        }
    }
}
