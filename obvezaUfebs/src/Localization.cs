using obveza.Ufebs.Serialization;
using System.Globalization;

namespace obveza.Ufebs
{
    /// <summary>
    /// Класс, отвечающий за выбор ресурсного файла для отображения сообщений на нужном языке.
    /// Установка значения происходит в момент вызова метода setResourceCulture
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// "ru" selects Russian (ru-RU); any other value, including null, selects English.
        /// </summary>
        public static void setResourceCulture(string culture)
        {
            Properties.Resources.Culture = culture=="ru" ? new CultureInfo("ru-RU") : new CultureInfo("en");
            // Document type captions are rebuilt after the culture changes so they use the newly
            // selected language.
            BaseDocType.RelocalizeDocTypes();
        }
    }
}
