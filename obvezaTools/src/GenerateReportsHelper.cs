/*
 * Formats text for reports. It wraps text into rows of a given width, cuts or pads text into
 * fixed-width slices, turns amount strings into money text by putting a separator before the last
 * two digits, and converts date strings for display. StrSplitWords breaks long lines at spaces and
 * passes any word longer than the width to StrSplit200. StrSplit200 cuts by character count but
 * moves a short word tail to the next row. The methods keep no state between calls.
 */
using System.Collections.Generic;
using System.Text;
using obveza.Tools.Properties;

namespace obveza.Tools
{
    public static class GenerateReportsHelper
    {
        /// <summary>
        /// Row separator that StrSplit200 appends after each row while building its output; the
        /// final Split on it yields the rows.
        /// </summary>
        private const char delimOfLine = '\u0004';

        /// <summary>
        /// Wraps each '\n'-separated line into rows of at most KolSymbol characters. Lines that fit
        /// pass through whole. Longer lines are cut every KolSymbol characters, except that a cut
        /// falling inside a word moves to the chunk's last space when fewer than 6 characters
        /// follow that space. Returns null for null or empty input.
        /// </summary>
        public static string[] StrSplit200(string Stroka, int KolSymbol)
        {
            StringBuilder builder = new StringBuilder("");

            string[] arrayResult = null;
            if (string.IsNullOrEmpty(Stroka)) return arrayResult;
            
            // разбиваем текст на строки
            string[] arrStroki = Stroka.Split('\n');
            foreach (string stroka in arrStroki)
            {
                if (stroka.Length > KolSymbol)
                {
                    // j normally advances by KolSymbol, but the word-break branch lowers j first,
                    // so the next chunk starts right after the chosen space.
                    for (int j = 0; j < stroka.Length; j += KolSymbol)
                    {
                        // Only the final chunk of a line can be shorter than KolSymbol.
                        int length;
                        // Строки не кратные нужной длине со второй строки
                        if (KolSymbol < (stroka.Length - j))
                            length = KolSymbol;
                        else
                            length = (stroka.Length - j);

                        // The break test below needs four things: more text after this chunk, a
                        // non-space character just past the chunk (so the cut splits a word), a
                        // space inside the chunk, and at most 5 characters after that space.
                        string subStr = stroka.Substring(j, length);

                        // ищем последний пробел в строке
                        int index = subStr.LastIndexOf(' ');

                        // Если раскладывается лучше переносить слово
                        if (KolSymbol < (stroka.Length - j) &&
                            stroka.Substring(j, length + 1)[stroka.Substring(j, length + 1).Length - 1] != ' ' &&
                            index >= 0 &&
                            (subStr.Length - index) < 6)
                        {
                            builder.Append(subStr.Substring(0, index));
                            builder.Append(delimOfLine);
                            // Example with KolSymbol 10 and "aaaaaa bbbbbbbbbb": the chunk "aaaaaa
                            // bbb" has its last space at 6, and 10-6=4 is below 6, so "aaaaaa" is
                            // written. j drops by 3, and the loop's +10 gives 7, so the next row
                            // starts at the first 'b' and the space is skipped.
                            j -= subStr.Length - index - 1;
                        }
                        else
                            builder.Append(subStr + delimOfLine);
                    }
                }
                else
                    builder.Append(stroka + delimOfLine);
            }

            // Trimming the separator from both ends removes the empty row that the trailing
            // separator would create; empty input lines at the start or end vanish too.
            builder = new StringBuilder(builder.ToString().Trim(delimOfLine));

            arrayResult = builder.ToString().Split(delimOfLine);

            return arrayResult;
        }

        /// <summary>
        /// Wraps each '\n'-separated line to KolSymbol characters at spaces and keeps short lines
        /// as they are. Returns an empty array for null or empty input. Rows built by
        /// processEachWord keep a trailing space after their last word.
        /// </summary>
        public static string[] StrSplitWords(string Stroka, int KolSymbol)
        {
            List<string> rows = new List<string>();

            if (string.IsNullOrEmpty(Stroka)) return rows.ToArray();
            
            string[] arrStroki = Stroka.Split('\n');
            foreach (string stroka in arrStroki)
            {
                if (stroka.Length > KolSymbol)
                {
                    processEachWord(rows, stroka, KolSymbol);
                    continue;
                }
                rows.Add(stroka);
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Packs words greedily: a word joins the current row while the row length plus the word
        /// stays below maxRowLength. Example with 10: "abcd " (5) plus "efgh" (4) gives 9, so the
        /// row becomes "abcd efgh ". Otherwise the row is flushed and the word starts a new one
        /// through processWord.
        /// </summary>
        private static void processEachWord(List<string> rows, string str, int maxRowLength)
        {
            string[] strParts = str.Split(' ');
            StringBuilder sb = new StringBuilder();
            
            for (int i = 0; i < strParts.Length; i++)
            {
                if (sb.Length + strParts[i].Length < maxRowLength)
                {
                    sb.Append(strParts[i] + " ");
                }
                else
                {
                    // The first word can reach this branch while the builder is still empty, so an
                    // empty row is not added.
                    if (sb.Length > 0)
                        rows.Add(sb.ToString());

                    sb.Clear();
                    sb.Append(processWord(rows, strParts[i], maxRowLength));
                }
                // This runs after either branch, so the final row is emitted even when the last
                // word started a new row.
                if (i == (strParts.Length - 1))
                {
                    rows.Add(sb.ToString());
                    sb.Clear();
                }
            }
        }

        /// <summary>
        /// A word that fits is returned to start a new row. A longer word is cut by StrSplit200:
        /// every piece but the last is added to rows directly, and the last piece is returned so
        /// later words can follow it on the same row.
        /// </summary>
        private static string processWord(List<string> rows, string word, int maxRowLength)
        {
            if (word.Length <= maxRowLength)
                return word + " ";

            var strs = StrSplit200(word, maxRowLength);
            for (int pp = 0; pp < strs.Length - 1; pp++)
            {
                rows.Add(strs[pp]);
            }

            return strs[strs.Length - 1] + " ";
        }

        /// <summary>
        /// Null or empty input gives a single space; anything else goes to Convertor.ConvertDate.
        /// </summary>
        public static string StringToDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return " ";

            return obveza.Tools.Convertor.ConvertDate(date);
        }

        /// <summary>
        /// Treats the input as an amount in minor units, pads it to at least three digits and
        /// inserts a separator before the last two. Mode 1 inserts '-', mode 2 inserts the resource
        /// unit and part denotations, mode 3 '.', mode 4 ','; any other mode only pads. With bMinus
        /// false every leading and trailing '-' is removed first. Example: "5" in mode 3 becomes
        /// "005" and then "0.05"; "-5" with bMinus true becomes "-005" and then "-0.05".
        /// </summary>
        public static string strSumma(string summa, int mode, bool bMinus)
        {
            string strSumma = summa?.Trim();
            if (string.IsNullOrEmpty(strSumma)) return "";

            if (!bMinus)
                strSumma = strSumma.Trim('-');


            // Trimming '-' can leave nothing, for input such as "-", so the empty string is
            // returned before the first character is read.
            if (strSumma.Length == 0)
                return strSumma;
            // Если отрицательное число
            if (strSumma[0] == '-')
            {
                // A negative value gets at least a sign plus three digits, so inserting before the
                // last two digits keeps a leading zero.
                if (strSumma.Length < 4)
                    strSumma = strSumma.Trim('-').PadLeft(3, '0').PadLeft(4, '-');
            }
            // Не отрицательное
            else
            {
                if (strSumma.Length < 3)
                    strSumma = strSumma.PadLeft(3, '0');
            }


            switch (mode)
            {

                case 1:
                    strSumma = strSumma.Insert(strSumma.Length - 2, "-");
                    break;
                case 2:
                    // The unit denotation goes between units and parts, and the parts denotation
                    // is appended at the end.
                    strSumma = strSumma.Insert(strSumma.Length - 2, Resource.commMoneyUnitsShortDenote) + Resource.commMoneyPartsShortDenote;
                    break;
                case 3:
                    strSumma = strSumma.Insert(strSumma.Length - 2, ".");
                    break;
                case 4:
                    strSumma = strSumma.Insert(strSumma.Length - 2, ",");
                    break;
                default:
                    break;
            }


            return strSumma;

        }

        /// <summary>
        /// Lays text into a fixed grid. It prefixes Str when Str is not null, pads with spaces to
        /// KolSymbol * KolStrok characters and returns exactly KolStrok slices of KolSymbol
        /// characters each. Text beyond that size is dropped. Example: "abcdefg" with 3 and 2 gives
        /// "abc" and "def".
        /// </summary>
        public static string[] StrSplit(string Stroka, int KolSymbol, int KolStrok, string Str)
        {
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList(KolStrok);
            if (Stroka == null)
                Stroka = "";
            Stroka = (Str == null) ? Stroka : Str + Stroka;

            Stroka = Stroka.PadRight(KolSymbol * KolStrok);
            for (int j = 0; j < KolStrok; j++)
            {
                arrayList.Add(Stroka.Substring(j * KolSymbol, KolSymbol));
            }

            return (string[])arrayList.ToArray(typeof(string));
        }

        /// <summary>
        /// Cuts inputStr into pieces of splitLen characters, with the last piece possibly shorter.
        /// It then adds empty strings until there are pStrCount entries; extra pieces beyond
        /// pStrCount are kept. Null or empty input yields one empty string whatever pStrCount is.
        /// Example: "abcdefg" with 3 and 4 gives "abc", "def", "g", "".
        /// </summary>
        public static string[] StrSplit(string inputStr, int splitLen, int pStrCount)
        {
            if (string.IsNullOrEmpty(inputStr)) return new string[] { "" };
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            int numSubStr = inputStr.Length / splitLen;
            int i = 0;
            for (; i < numSubStr; ++i)
            {
                arrayList.Add(inputStr.Substring(i * splitLen, splitLen));
            }
            if (inputStr.Length % splitLen > 0)
            {
                arrayList.Add((inputStr.Substring(i * splitLen)));
            }
            while (arrayList.Count < pStrCount)
            {
                arrayList.Add("");
            }
            return (string[])arrayList.ToArray(typeof(string));
        }

        /// <summary>
        /// Parses with the current culture and AdjustToUniversal, so a value carrying a zone offset
        /// comes back as UTC. useTransTime converts it to local time before formatting with
        /// dateTimeFormat. Text that cannot be parsed is returned as given, and null or empty input
        /// gives a single space.
        /// </summary>
        public static string StringToDateTime(string strDateTime, bool useTransTime, string dateTimeFormat = Input.Constants.dateTimeFormat)
        {
            if (string.IsNullOrEmpty(strDateTime)) return " ";
            try
            {
                System.DateTime dt = System.DateTime.Parse(
                    strDateTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                if (useTransTime) dt = dt.ToLocalTime();
                return dt.ToString(dateTimeFormat);
            }
            catch
            {
                return strDateTime;
            }
        }

        public static string DisplaySymbols(int numberOfSymbols, char symbol)
        {
            return new string(symbol, numberOfSymbols);
        }
    }
}
