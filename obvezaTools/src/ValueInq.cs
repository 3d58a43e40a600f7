/*
 * Shape checks on strings with no parsing and no exceptions; null always fails.
 */
namespace obveza.Tools
{
    public static class ValueInq
    {
        public static bool IsDate(string str)
        {
            // Only the layout dddd-dd-dd is checked, not value ranges, so "1234-56-78" passes.
            if ((str == null) ||
                (str.Length != 10) ||
                (str[4] != '-') ||
                (str[7] != '-'))
                return false;
            for (int i = 0; i < str.Length; i++)
                switch (i)
                {
                    case 4: continue; // данный индекс и так уже проверен выше
                    case 7: continue; // данный индекс и так уже проверен выше
                    default: if (!char.IsDigit(str[i])) return false; break; // если не цифра - проверка не пройдена
                }
            return true;
        }
        public static bool IsDidits(string str)
        {
            if (str == null)
                return false;
            // An empty string returns true because the loop never runs; char.IsDigit also accepts
            // non-ASCII Unicode decimal digits.
            for (int i = 0; i < str.Length; i++)
                if (!char.IsDigit(str[i]))
                    return false;
            return true;
        }
        public static bool IsLetters(string str)
        {
            if (str == null)
                return false;
            // An empty string returns true; char.IsLetter accepts letters of any script.
            for (int i = 0; i < str.Length; i++)
                if (!char.IsLetter(str[i]))
                    return false;
            return true;
        }
    }
}
