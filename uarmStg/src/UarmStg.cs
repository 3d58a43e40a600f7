using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Xml;

using obveza.Logs;

namespace uarm.Stg
{
    /// <summary>
    /// точка доступа к хранилищу
    /// </summary>
    public class UarmStg
    {
        /// <summary>
        /// A named system mutex, so the lock is shared by every process on the machine that uses
        /// the name "user_stg".
        /// </summary>
        internal static Mutex mtx { get; } = new Mutex(false, "user_stg");

        /// <summary>Пользовательское хранилище</summary>
        private static TStorage storage;

        /// <summary>Описание структур хранилищ</summary>
        private static XmlDocument xdocStgDesc = new XmlDocument();

        /// <summary>
        /// Создает хранилища
        /// </summary>
        /// <param name="strBinDir">Путь к бин-каталогу</param>
        public static void Create(string strBinDir)
        {
            // The layout description is read from storage.desc in the given binary directory
            // before any storage is built.
            string desc = Path.Combine(strBinDir, "storage.desc");
            xdocStgDesc.Load(desc);

            CreateStorages();
        }

        /// <summary> Префикс в полном имени типа хранилища </summary>
        private static string typeNamePrefix = null;
        /// <summary> Сборка с реализацией хранилища </summary>
        private static Assembly asmStorage = null;

        /// <summary>
        /// Создает хранилища из заранее созданного описания.
        /// </summary>
        private static void CreateStorages()
        {
            typeNamePrefix = "uarm.Stg.File.";

            // The file-based implementation is loaded by assembly name at run time. The assembly
            // must be findable by the loader.
            asmStorage = Assembly.Load("uarmStgFile");

            storage = CreateStorage("usr");
        }

        /// <summary>
        /// Создает точку доступа к хранилищу с именем name
        /// </summary>
        /// <param name="name">Имя хранилища в списке описаний</param>
        private static TStorage
                CreateStorage(string name)
        {
            StorageDescription sd =
                StorageDescription.Create(xdocStgDesc, name);

            // This calls the public StorageFile constructor that takes a StorageDescription.
            // Assembly.CreateInstance returns null if the type name is not found.
            return (TStorage)asmStorage.CreateInstance(typeNamePrefix + "StorageFile",
                   false,
                   BindingFlags.CreateInstance,
                   null,
                   new object[] { sd },
                   null,
                   null);
        }

        /// <summary>
        /// Инициализация внутренних (не-ХРАНИЛИЩНЫХ) хранилищ такая как UsrStg
        /// </summary>
        public static void InitInternalStg()
        {
            // инициализируем содержимое UsrStg
            Users.init();
        }

        /// <summary>
        /// Останов системы хранения
        /// </summary>
        /// <param name="eh">Обработчик событий о завершении системы.</param>
        public static void Done(EventHandler eh)
        {
            // Nothing happens if Create was never called.
            if (storage != null)
            {
                try
                {
                    storage.done();
                    if (eh != null)
                    {
                        // The handler runs only after done() succeeds.
                        eh(storage, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Shutdown errors, from done() or from the handler, are logged and swallowed
                    // so that the application can finish closing.
                    ObvezaLog.PrintArgs(
                                   LogMsgTypes.KLM_Error,
                                   "Останов хранилища " + storage.Name,
                                   "Ошибка: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// This is null until Create has run successfully.
        /// </summary>
        public static TStorage Users
        {
            get
            {
                return storage;
            }
        }
    }
}
