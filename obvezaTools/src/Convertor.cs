using System;
using System.Globalization;

namespace obveza.Tools
{
    public static class Convertor
    {
        /// <summary>
        /// yyyy-MM-dd becomes dd.MM.yyyy; text in another form is returned as it is.
        /// </summary>
        public static string ConvertDate(string date)
        {
            DateTime dt;
            return DateTime.TryParseExact(date, Input.Constants.dateFormatA, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                ? dt.ToString(Input.Constants.dateFormatF, CultureInfo.InvariantCulture) : date;
        }
    }
}
