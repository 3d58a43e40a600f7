using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
namespace obveza.Tools
{
    /// <summary>
    /// Replaces strings in the ResourceManager's cached ResourceSet by reflection, so later lookups
    /// by the target assembly return the new text. A localize call changes nothing if the assembly,
    /// type, field or cache cannot be found.
    /// </summary>
    public class AssemblyLocalizer
    {
        private const string _RESOURCE_MANAGER_FIELD_NAME = "rm";              // имя поля хранящего экземпляр ResourceManager класса, содержащего строки локализации
        private const string _RESOURCE_CACHE_FIELD_NAME = "_resCache";         // название поля кэша ResourceSet экземпляра ResourceManager
        private const string _RESOURCE_LOCATOR_CLASS_NAME = "System.Resources.ResourceLocator"; // неооходимо, чтобы кэшировать в строках кеша - System.Void System.Resources.ResourceReader.CreateResourceLocator(System.String value)

        /// <summary>
        /// Переменная, позволяющая не выполнять локализацию сборки Windows.Forms, если уже была выполнена ранее
        /// </summary>
        private static bool _formsAssemblyLocalized = false;

        private readonly string _resourceManagerContainerTypeName;             // имя класса с локализованными строками


        private bool _isCacheInited;

        private IDictionary _resourceCache;                                     // кэш ResourceSet экземпляра ResourceManager

        /// <summary>
        /// Имя локализуемой сборки
        /// </summary>
        public string AssemblyName { get; }
        
        /// <summary>
        /// Локализация сборки Windows.Forms на русский язык, если текущий культурный язык - русский
        /// </summary>
        public static void LocalizeForms()
        {
            // The flag is set even when the culture is not Russian, so the culture is checked only
            // on the first call.
            if (_formsAssemblyLocalized) return;

            // Only the two-letter language code is compared, so every Russian culture (for example
            // ru-RU) passes.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ru")
                new AssemblyLocalizer("System.Windows.Forms", "System.Windows.Forms.Locale")
                .localize("Cancel",  "Отмена")
                .localize("Retry",   "Повторить")
                .localize("Yes",     "Да")
                .localize("No",      "Нет")
                .localize("Abort",   "Прервать")
                .localize("Ignore",  "Игнорировать")
                .localize("Help",    "Помощь")
                .localize("Save",    "Сохранить")
                .localize("Open",    "Открыть");

            // Set after the attempt whatever its result, so a failed lookup is not retried.
            _formsAssemblyLocalized = true;
        }


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="assemblyName">Имя локализуемой сборки</param>
        /// <param name="resourceManagerContainerTypeName">Имя класса с локализованными строками</param>
        public AssemblyLocalizer(string assemblyName, string resourceManagerContainerTypeName)
        {
            AssemblyName = assemblyName;
            _resourceManagerContainerTypeName = resourceManagerContainerTypeName;
        }

        /// <summary>
        /// Метод замены локализованных строк по ключу в кэше, используемом ResourceReader
        /// </summary>
        /// <param name="key"> Ключ строки </param>
        /// <param name="value"> Новое значение строки </param>
        public AssemblyLocalizer localize(string key, string value)
        {
            // The cache is looked up once per instance and reused by each chained call.
            initResourceSetCache();
            if (_resourceCache != null)
            {
                var locResource = createResourceLocator(value);
                // A key not yet in the cache is added, and an existing entry is overwritten.
                if (locResource != null) _resourceCache[key] = locResource;
            }
            return this;
        }

        private void initResourceSetCache()
        {
            // A null result is remembered too, so a missing cache is not searched again.
            if (_isCacheInited)
                return;

            Type resourceManagerContainerType = Assembly.Load(AssemblyName)?.GetType(_resourceManagerContainerTypeName);
            var resourceManager = resourceManagerContainerType?.GetField(_RESOURCE_MANAGER_FIELD_NAME, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetField)?.GetValue(null) as ResourceManager;
            // The lookup for "OK" loads the ResourceSet for the culture first, so the
            // GetResourceSet call below with createIfNotExists false can find it.
            resourceManager?.GetString("OK", CultureInfo.CurrentUICulture); // Вызов кэширует экземпляр ResourceSet экземпляра ResourceManager
            var resourceSet = resourceManager?.GetResourceSet(CultureInfo.CurrentUICulture, true, false);
            // Null when any step of the chain is missing; localize then does nothing.
            _resourceCache = resourceSet?.GetType()
                                        .GetField(_RESOURCE_CACHE_FIELD_NAME, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField)
                                        ?.GetValue(resourceSet) as IDictionary;
            _isCacheInited = true;
        }

        /// <summary>
        /// Builds the cache entry as an internal ResourceLocator holding -1 and the value. Returns
        /// null if that type cannot be created.
        /// </summary>
        private static object createResourceLocator(object value)
        {
            return typeof(ResourceReader).Assembly?.CreateInstance(_RESOURCE_LOCATOR_CLASS_NAME, false, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { -1, value }, null, null);
        }
    }
}
