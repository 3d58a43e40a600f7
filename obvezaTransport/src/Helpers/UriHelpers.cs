using System;

namespace obveza.Transport.Helpers {
    /// <summary>
    /// Вспомогательные методы работы с именами
    /// </summary>
    public static class UriHelpers {
        /// <summary>
        /// Создание полноценного URI из подготовительного в зависимости от необходимости работы с SSL
        /// </summary>
        /// <param name="uri">Исходный Строковый вариант URI</param>
        /// <param name="isSslEnabled"> Необходимость работать в SSL</param>
        /// <param name="userName"> Имя пользователя</param>
        /// <param name="password">Пароль</param>
        /// <returns>Результирующий URI, если вход не работает с SSL - то неизменный</returns>
        public static Uri CreateUri(string uri, bool isSslEnabled, string userName, string password) {
            // Without SSL the credentials are ignored and the string is parsed unchanged.
            if (!isSslEnabled)
                return new Uri(uri);

            // Credentials are placed in the user-info part of the URI, so they travel inside the
            // address itself.
            var uriB = new UriBuilder(new Uri(uri)) { UserName = userName, Password = password };

            return uriB.Uri;
        }
    }
}
