using System;

namespace uarm.Gate.Helpers
{
    public static class Connection
    {
        private const string EMPTY_SPEED = "?";

        /// <summary>
        /// Calculate the transmitting speed.
        /// </summary>
        /// <param name="length">Lenght in bytes.</param>
        /// <param name="receivingTime">TimeSpan.</param>
        /// <returns>
        /// "n.nnn КБ/с" if it is possible to calculate.
        /// "?" in another case.
        /// </returns>
        public static string CalculateSpeed(int length, TimeSpan receivingTime)
        {
            // Zero or negative time gives "?" instead of dividing by zero; for example, 2048 bytes
            // in 2 s gives "1.000 КБ/с".
            if (receivingTime.TotalSeconds > 0)
            {
                // The decimal separator depends on the current culture.
                return $"{(length / 1024.0) / receivingTime.TotalSeconds:F3} КБ/с";
            }

            return EMPTY_SPEED;
        }

    }
}
