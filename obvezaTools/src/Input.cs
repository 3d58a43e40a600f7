/*
 * Provides format constants, time-of-day conversion between UTC and local time, range checks for
 * numeric codes, and small null and parsing helpers. All the methods are static and independent of
 * one another. Failed parsing yields null, the input itself or, for StrToDate, the current time
 * instead of an exception.
 */
using System;

namespace obveza.Tools
{
    public class Input
    {

        public struct Constants
        {
            public const string dateFormatA = "yyyy-MM-dd";
            public const string dateFormatF = "dd.MM.yyyy";
            public const string timeFormat = "HH:mm:ss";
            public const string timeFormatSOAP = "yyyy-MM-ddTHH:mm:ssZ";
            public const string dateTimeFormat = "dd.MM.yyyy HH:mm:ss";
            public const string anyUIS = "9999999999";
            public const string anySWIFT = "ZZZZRUZZZZZ";
            public const string anyTypeSWIFT = "99999";
            public const string anyTypeFS = "999999999999999";
        }

        public enum DefCode
        {
            REQUEST,
            ANSWER,
        }

        /// <summary>
        /// Parses a date-time string, converts it to local time and keeps only the time of day;
        /// empty or unparsable input gives null.
        /// </summary>
        public static string GetLocalTime(string strUniTime)
        {
            try
            {
                string strRetVal = null;
                if (strUniTime.Length > 0)
                {
                    DateTime dtUni = DateTime.Parse(strUniTime);
                    dtUni = dtUni.ToLocalTime();
                    strRetVal = dtUni.ToString("HH:mm:ss");
                }
                return strRetVal;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same as GetLocalTime but converts toward UTC; empty or unparsable input gives null.
        /// </summary>
        public static string GetUniTime(string strLocalTime)
        {
            try
            {
                string strRetVal = null;
                if (strLocalTime.Length > 0)
                {
                    DateTime dtLocal = DateTime.Parse(strLocalTime);
                    dtLocal = dtLocal.ToUniversalTime();
                    strRetVal = dtLocal.ToString("HH:mm:ss");
                }
                return strRetVal;
            }
            catch
            {
                return null;
            }
        }


        public static string N2S(string str)
        {
            return (str == null) ? "" : str;
        }

        /// <summary>
        /// A code that is not a valid Int16 counts as 0, so it passes the REQUEST check and fails
        /// ANSWER. REQUEST accepts 0 to 16 and 99, ANSWER accepts 1 to 19 and 99. Example: "17"
        /// fails both, and "99" passes both.
        /// </summary>
        public static bool CheckDefCode(string strCode, DefCode defCode)
        {
            int code;
            short temp;
            if (Int16.TryParse(strCode, out temp))
                code = temp;
            else
                code = 0;

            switch (defCode)
            {
                case DefCode.REQUEST:
                    return (code >= 0 && code <= 16) || code == 99;
                case DefCode.ANSWER:
                    return (code >= 1 && code <= 19) || code == 99;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Trailing whitespace is removed, so null, empty or all-whitespace input becomes null.
        /// </summary>
        public static string StringOrNull(string str)
        {
            str = str?.TrimEnd();
            return !string.IsNullOrEmpty(str) ? str : null;
        }

        /// <summary>
        /// Expects the dateFormatA layout; any other text, including null, yields DateTime.Now.
        /// </summary>
        public static DateTime StrToDate(string strDate)
        {
            try
            {
                return DateTime.ParseExact(strDate, Constants.dateFormatA, null);
            }
            catch
            {
                return System.DateTime.Now;
            }
        }

        public static bool IsCharContain(char[] buf, char data)
        {
            if (buf != null)
            {
                foreach (char t in buf)
                {
                    if (t == data)
                        return true;
                }
            }
            return false;
        }
    }
}
