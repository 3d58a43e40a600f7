using System.Globalization;

namespace obveza.Sign
{
    /// <summary>
    /// Статическая точка доступа к текущей обертке для работы с ЭП
    /// </summary>
    public static class ObvezaSign
    {
        /// <summary>
        /// The default is the local provider. Init(pkcs7, sign_proxy) swaps it for every caller of
        /// this class.
        /// </summary>
        private static ASignProxy sgnOBVEZA = new SignProxy();

        /// <summary>устанавливает язык выводимых сообщений (ru - русский, остальное - английский)</summary>
        public static void setResourceCulture(string culture)
        {
            // Only exactly "ru" selects Russian; "ru-RU" or "RU" give English.
            Properties.Resource.Culture = (culture == "ru") ?
                new CultureInfo("ru-RU") : new CultureInfo("en");
        }


        public static ASignProxy Sign { get { return sgnOBVEZA; } }

        public static void Init(bool pkcs7)
        {
            sgnOBVEZA.Init(pkcs7);
        }

        /// <summary>Инициализация сессии подписывания</summary>
        /// <param name="sign_proxy">обертка для работы с ЭП</param>
        /// <param name="pkcs7">признак формирования подписей по PKCS7 (использовать только для обеспечения совместимости)</param>
        public static void Init(bool pkcs7, ASignProxy sign_proxy)
        {
            sgnOBVEZA = sign_proxy;

            Init(pkcs7);
        }

        public static void InitForConsole() => sgnOBVEZA.InitForConsole();

        public static void Done()
        {
            // Done is skipped when the proxy never reached the initialized state.
            if (sgnOBVEZA.Inited)
            {
                sgnOBVEZA.Done();
            }
        }
    }
}
