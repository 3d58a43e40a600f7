using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace uarm.Stg
{
    /// <summary>
    /// Обработчик события хранилища.
    /// </summary>
    /// <param name="keys">Массив наборов ключей для выполнения изменений</param>
    /// <param name="state">Массив изменений:
    /// r - запись, u - изменение, d - удаление</param>
    public delegate void notifyEventHandler(string[] keys, char[] state);

    /// <summary>
    /// Базовый класс хранилище.
    /// </summary>
    public class TStorage
    {
        /// <summary>
        /// Признак инициализированности хранилища (ok - инициализировано)
        /// </summary>
        protected bool bInited = false;

        /// <summary>
        /// The backing flag for Modified. Set it through the property so that nModified stays in
        /// step.
        /// </summary>
        private bool bModified = false;

        /// <summary>
        /// Успешное выполнение работы
        /// </summary>
        protected const int E_SUCCESS = 0;
        /// <summary>
        /// Функция не реализована
        /// </summary>
        protected const int E_UNSUPPORTED = 1;
        /// <summary>
        /// Неверные параметры
        /// </summary>
        protected const int E_WRONG_PRM = 2;
        /// <summary>
        /// Очередь пуста
        /// </summary>
        protected const int E_QUEUE_IS_EMPTY = 3;
        /// <summary>
        /// Запись не найдена
        /// </summary>
        protected const int E_RECORD_NOT_FOUND = 4;
        /// <summary>
        /// Запись с указанным ключом уже существует
        /// </summary>
        protected const int E_KEY_VIOLATION = 5;
        /// <summary>
        /// Ошибка во время выполнения команды
        /// </summary>
        protected const int E_SELECT_ERROR = 6;
        /// <summary>
        /// Ошибка во время вставки записи
        /// </summary>
        protected const int E_INSERT_ERROR = 7;
        /// <summary>
        /// Ошибка во время обновления записи
        /// </summary>
        protected const int E_UPDATE_ERROR = 8;
        /// <summary>
        /// Ошибка во время удаления записи
        /// </summary>
        protected const int E_DELETE_ERROR = 9;
        /// <summary>
        /// Ошибка вымполнения обработчиков событий
        /// </summary>
        protected const int E_HANDLE_ERROR = 10;
        /// <summary>
        /// Ошибка обновления данных на основе этого хранилища
        /// </summary>
        protected const int E_REFRESH_ERROR = 11;
        /// <summary>
        /// Очередность вызова BeginUpdate/EndUpdate нарушена
        /// </summary>
        protected const int E_SEQUENCE_ERROR = 12;
        /// <summary>
        /// Ошибка при выполнении команды
        /// </summary>
        protected const int E_DBMS_ERROR = 13;

        /// <summary>
        /// Описание хранилища
        /// </summary>
        public StorageDescription Description { get { return stgDesc; } }
        /// <summary>
        /// Имя хранилища
        /// </summary>
        public string Name { get { return stgDesc.Name; } }
        /// <summary>
        /// Внутреннее имя
        /// </summary>
        public string NickName { get { return stgDesc.NickName; } }

        /// <summary>
        /// ссылка на подчиненное хранилище для базируемых каталогов 
        /// (например, к каталогу ПД подчиняеся хранилище PDD,
        /// к каталогу отчетов -- строковое NSI)
        /// </summary>
        public TStorage childStg { get; }

        /// <summary>
        /// Число записей в хранилище
        /// </summary>
        public virtual int count
        {
            // The base storage reports no records. Implementations override this.
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Был ли произведен обмен с системой хранения
        /// </summary>
        public bool Modified
        {
            get
            {
                return bModified;
            }

            // Setting true stamps the current time in ticks. Setting false resets the stamp to 0.
            set
            {
                bModified = value;
                if (bModified)
                {
                    nModified = DateTime.Now.Ticks;
                }
                else
                {
                    nModified = 0;
                }
            }
        }

        /// <summary>
        /// Признак необходимости прервать работу
        /// </summary>
        public bool BreakFlag { get; private set; }

        /// <summary>
        /// Only sets the flag. Nothing here clears it, so it stays set for the life of the object.
        /// </summary>
        public void setBreak()
        {
            BreakFlag = true;
        }

        /// <summary>
        /// Признак инициализированности хранилища (true - инициализировано)
        /// </summary>
        public bool IsInit
        {
            get
            {
                return bInited;
            }
        }

        /// <summary>
        /// Событие об изменении данных в системе хранения
        /// </summary>
        public event notifyEventHandler Changed;

        /// <summary>
        /// Текст ошибки по коду
        /// </summary>
        /// <param name="nCode">код ошибки из <see cref="E_SUCCESS"/> до <see cref="E_DBMS_ERROR"/></param>
        /// <returns>Текст ошибки</returns>
        /// <remarks>Если код не определен в массиве, выдает неопределенную ошибку</remarks>
        public static string getErrorText(int nCode)
        {
            // The valid range is 0 up to the last index of ErrorTexts, 0 to 13 here. Negative or
            // larger codes get a generic text that includes the number.
            if (nCode >= 0 && nCode < ErrorTexts.Length)
            {
                return ErrorTexts[nCode];
            }

            return "Неопределенная ошибка с кодом " + nCode;
        }

        /// <summary>
        /// Тексты ошибок
        /// </summary>
        private static string[] ErrorTexts =
        {
            "Нет ошибки",                                          
            "Функция не реализована",                               
            "Неправильные параметры инициализации ",                
            "Очередь пуста",                                        
            "Запись не найдена",                                    
            "Запись с таким значением ключа уже существует",        
            "Ошибка выборки записи",                                
            "Ошибка вставки записи",                                
            "Ошибка обновления записи",                             
            "Ошибка удаления записи",                               
            "Ошибка исполнения обработчиков события изменения хранилища",
            "Ошибка обновления очереди",
            "Неправильная последовательность вызовов BeginUpdate/EndUpdate",
            "Ошибка при обращении к БД"
        };

        /// <summary>
        /// Таблица записей
        /// </summary>
        protected ArrayList arrRecords = new ArrayList();

        /// <summary>
        /// Таблица событий
        /// </summary>
        protected ArrayList arrEvents = new ArrayList();

        /// <summary>
        /// Все индексы хранилища (кроме ключа записи)
        /// </summary>
        protected ArrayList arrIndexes = new ArrayList();

        /// <summary>
        /// Объект для синхронизации доступа к собственным данным
        /// </summary>
        protected object lockThis = new object();

        /// <summary>
        /// Время последнего обращения к хранилищу
        /// </summary>
        protected long nModified = DateTime.Now.Ticks;

        /// <summary>
        /// Описание этого хранилища
        /// </summary>
        protected StorageDescription stgDesc = new StorageDescription();

        /// <summary>
        /// Конструктор, устанавливающий внутреннее имя хранилища
        /// </summary>
        /// <param name="strNick">Внутреннее имя.</param>
        public TStorage(string strNick)
        {
            // Only the internal name is set. Name, Dir and Columns stay unset in the default
            // description.
            stgDesc.NickName = strNick;
        }

        /// <summary>
        /// Конструктор, устанавливающий параметры хранилища.
        /// </summary>
        /// <param name="sd">Описание хранилища.</param>
        public TStorage(StorageDescription sd)
        {
            // The description is copied, so later changes to sd do not reach this storage.
            stgDesc = new StorageDescription(sd);
        }

        /// <summary>
        /// Создает экземпляр атрибутов, соответствующих записи 
        /// в хранилище.
        /// </summary>
        /// <returns></returns>
        public virtual StorageAttributes CreateAttributes()
        {
            // The base class implements no record operations. Each such method throws
            // E_UNSUPPORTED until a derived storage overrides it.
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Число столбцов в хранилище
        /// </summary>
        public virtual int ColumnCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Инициализация хранилища
        /// </summary>
        public virtual void init()
        {
        }

        /// <summary>
        /// Останов хранилища
        /// </summary>
        public virtual void done()
        {
        }

        /// <summary>
        /// This does nothing in the base class.
        /// </summary>
        public virtual void Save()
        {
        }

        /// <summary>
        /// Добавляет событие в список к изменению
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="state">Признак операции над записью</param>
        protected void addEvent(string key, char state)
        {
            // While a batch is open (nUpdateCount > 0), single-record events are dropped.
            // EndUpdate posts one summary event instead.
            lock (lockThis)
            {
                if (nUpdateCount > 0)
                {
                    return;
                }
            }

            // The queue uses its own lock, apart from lockThis, so fireEvent can drain it without
            // holding the update counter.
            lock (arrEvents)
            {
                // Each event is stored as "key|state". The key must not contain '|', because
                // fireEvent splits at that character.
                arrEvents.Add(string.Format("{0}|{1}", key, state));
            }
        }

        /// <summary>
        /// Формирует событие изменения хранилища.
        /// 
        /// </summary>
        /// <param name="keys">Ключи записей</param>
        /// <param name="state">Признаки операций над записями</param>
        protected void statusChanged(string[] keys, char[] state)
        {
            // Raises Changed synchronously on the caller's thread. It is a no-op when nobody is
            // subscribed.
            if (Changed != null)
            {
                Changed(keys, state);
            }
        }

        public void fireEvent()
        {
            string[] keys = null;
            char[] state = null;

            lock (arrEvents)
            {
                // An empty queue means nothing is raised.
                if (arrEvents.Count == 0)
                {   
                    return;
                }

                // Without subscribers the queue is dropped so that it does not grow without limit.
                if (Changed == null)
                {   // Нет обработчика событий
                    arrEvents.Clear();
                    return;
                }

                // Разбираем сформированный массив
                keys = new string[arrEvents.Count];
                state = new char[arrEvents.Count];
                for (int i = 0; i < arrEvents.Count; i++)
                {
                    // The key is the text before the first '|', and the state is the first
                    // character after it.
                    string[] t = ((string)arrEvents[i]).Split('|');

                    keys[i] = t[0];
                    state[i] = t[1][0];
                }

                // The queue is cleared inside the lock, so events added while handlers run go into
                // the next fireEvent.
                arrEvents.Clear();
            }

            // выполнение обработчиков
            Changed(keys, state);
        }

        /// <summary>
        /// ПРоверка существания записи с указанным ключом
        /// </summary>
        /// <param name="key">Ключ</param>
        public virtual bool exists(string key)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Проверка существования ключа по УИС и номеру
        /// </summary>
        /// <param name="EDAuthor">УИС ЭС</param>
        /// <param name="EDDate">Дата ЭС</param>
        /// <param name="EDNo">Номер ЭС</param>
        /// <returns>true, если есть запись, false -- нет записи</returns>
        public virtual bool existsEdRefId(string EDAuthor, string EDDate, string EDNo)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Поиск записей по указанным атрибутам
        /// </summary>
        /// <param name="attributes">Атрибуты или <lang>null</lang> для всех</param>
        /// <returns>Массив ключей</returns>
        public virtual string[] find(Common.Tools.Attributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Поиск записей по указанным атрибутам через индексы
        /// </summary>
        /// <param name="nIndex">Номер индекса</param>
        /// <param name="sa">Атрибуты или <lang>null</lang> для всех</param>
        /// <returns>Массив ключей</returns>
        public virtual string[] indexfind(int nIndex, StorageAttributes sa)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выполняет поиск записи с указанным номером и датой регистрации ЭС
        /// </summary>
        /// <param name="EDAuthor">Код учреждения</param>
        /// <param name="EDDate">Дата регистрации ЭС</param>
        /// <param name="EDNo">Номер ЭС</param>
        /// <returns>Найденные записи</returns>
        public virtual string[] findByEdRefId(string EDAuthor, string EDDate, string EDNo)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Ищет записи обработки пакетов указанного типа 
        /// с указанным идентификатором
        /// </summary>
        /// <param name="PartID">Тип пакета и идентификатор в формате ~pptNNNNNNNN</param>
        /// <returns>Массив ключей или <lang>null</lang>, 
        /// если записей не найдено</returns>
        public virtual string[] findByPartId(string PartID)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Формирует список дат
        /// </summary>
        /// <returns>Список дат.</returns>
        public virtual string[] getEDDates()
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Вставляет запись в хранилище
        /// </summary>
        /// <param name="data">источник данных</param>
        /// <param name="attributes">атрибуты записи</param>
        /// <returns>Ключ созданной записи</returns>
        public virtual string insert(Stream data, StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Добавляет запись входного ЭД в хранилище
        /// </summary>
        /// <param name="data">источник данных</param>
        /// <param name="attributes">атрибуты записи</param>
        /// <returns>Ключ созданной записи</returns>
        public virtual string insertDocInp(Stream data, StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Добавляет запись выходного ЭД в хранилище
        /// </summary>
        /// <param name="data">источник данных</param>
        /// <param name="attributes">атрибуты записи</param>
        /// <returns>Ключ созданной записи</returns>
        public virtual string insertDocAcp(Stream data, StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Вставляет запись в каталог с ответными документами
        /// </summary>
        /// <param name="attributes">атрибуты записи</param>
        /// <returns>Ключ созданной записи</returns>
        public virtual string insertAttributes(StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбираем запись по первичному ключу
        /// </summary>
        /// <param name="key">ключ</param>
        /// <param name="data">массив с данными или <lang>null</lang>, если записи нет</param>
        /// <param name="attributes">атрибуты записи соответствующие ключу</param>
        public virtual void select(string key, out byte[] data, out StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбор атрибутов записи
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="attributes">Атрибуты</param>
        public virtual void selectAttributes(string key, out StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбор данных записи
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="data">Данные записи</param>
        public virtual void selectData(string key, out byte[] data)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбирает файл, соответствующий записи.
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="strFileName">Имя файла для сохранения данных</param>
        public virtual void selectFile(string key, string strFileName)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбирает фрагмент данных из записи
        /// </summary>
        /// <param name="key">ключ записи</param>
        /// <param name="chunk">массив данных</param>
        /// <param name="offset">смещение от начала данных</param>
        /// <param name="length">длина выбираемого фрагмента</param>
        /// <returns>Фактическая длина скопированного массива</returns>
        public virtual int selectDataChunk(string key, byte[] chunk, int offset, int length)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбирает записи по номеру ЭС
        /// </summary>
        /// <param name="EDAuthor">УИС</param>
        /// <param name="EDDate">Дата ЭС</param>
        /// <param name="EDNo">Номер ЭС</param>
        /// <returns>Ссылки на найденные записи или <lang>null</lang></returns>
        public virtual List<StorageAttributes> selectByEDRefId(
            string EDAuthor,
            string EDDate,
            string EDNo)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Возвращает массив состояний всех записей с указанным идентификатором передачи
        /// </summary>
        /// <param name="packetId">Идентификатор передачи</param>
        /// <returns>Состояния записей</returns>
        public virtual List<string> selectStates(string packetId)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбирает записи с ответными пакетами для фиксации изменения трансферного каталога
        /// </summary>
        /// <param name="packetId">Идентификатор запаковки</param>
        /// <returns>Ссылки на найденные записи или <lang>null</lang></returns>
        public virtual List<StorageAttributes> selectResponsePck(string packetId)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Выбирает запись с ответными пакетами для фиксации изменения трансферного каталога
        /// </summary>
        /// <param name="key">Ключ записи.</param>
        /// <returns>Ссылка на запись или <lang>null</lang></returns>
        public virtual string selectResponse(string key)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Обновляет данные и атрибуты записи с указанным ключом
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="data">Массив данных</param>
        /// <param name="attributes">атрибуты записи</param>
        public virtual void update(string key, byte[] data, StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Обновляет все атрибуты записи
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="attributes">атрибуты записи</param>
        public virtual void updateAttributes(string key, StorageAttributes attributes)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Обновляет данные записи для указанным ключом
        /// </summary>
        /// <param name="key">Ключ записи</param>
        /// <param name="data">Массив данных</param>
        public virtual void updateData(string key, byte[] data)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Обновляет состояние и ответный пакет записи
        /// </summary>
        /// <param name="key">ключ записи</param>
        /// <param name="state">состояние</param>
        /// <param name="response">связанный пакет ответных документов</param>
        public virtual void updateState(string key, int state, string response)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Обновляет состояние записи
        /// </summary>
        /// <param name="key">ключ записи</param>
        /// <param name="state">состояние</param>
        public virtual void updateState(string key, int state)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Удаляет запись в хранилище с указанным ключом
        /// </summary>
        /// <param name="key">ключ записи</param>
        public virtual void delete(string key)
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Удаляет все записи в хранилище
        /// </summary>
        public virtual void clear()
        {
            throw new StorageException(E_UNSUPPORTED);
        }

        /// <summary>
        /// Количество вложенных вызовов BeginUpdate/EndUpdate
        /// </summary>
        protected int nUpdateCount = 0;

        /// <summary>
        /// Для увеличения быстродействия при необходимости вставки 
        /// нескольких записей одноврменно используем пакетный режим
        /// </summary>
        public virtual void BeginUpdate()
        {
            lock (lockThis)
            {
                // Calls may nest. Only the outermost EndUpdate ends the batch.
                nUpdateCount++;
            }
        }

        /// <summary>
        /// Для увеличения быстродействия при необходимости вставки 
        /// нескольких записей одноврменно используем пакетный режим
        /// </summary>
        /// <param name="packKey">Ключ записи смены состояния ответных пакетов</param>
        public virtual void EndUpdate(string packKey)
        {
            lock (lockThis)
            {
                // The decrement and both checks happen under one lock so that concurrent
                // BeginUpdate/EndUpdate calls see a consistent count.
                nUpdateCount--;

                // At the end of the outermost batch one 'r' event is queued, keyed by packKey or
                // by "endupdate" when packKey is null. addEvent takes lockThis again, which works
                // because Monitor locks are re-entrant.
                if (nUpdateCount == 0)
                {
                    addEvent(packKey ?? "endupdate", 'r');
                }

                // An EndUpdate without a matching BeginUpdate leaves the count negative and throws
                // E_SEQUENCE_ERROR. The count is not restored.
                if (nUpdateCount < 0)
                {
                    throw new StorageException(E_SEQUENCE_ERROR);
                }
            }
        }

        /// <summary>
        /// Завершение пакетного режима без ключа записи
        /// </summary>
        public virtual void EndUpdate()
        {
            EndUpdate(null);
        }

        #region Индексы

        /// <summary>
        /// Создает внутренний индекс.
        /// </summary>
        /// <param name="fields">Список полей для индекса.</param>
        /// <returns></returns>
        public int CreateIndex(params string[] fields)
        {
            StorageIndex idx = new StorageIndex(fields);
            // An index is filled from existing records only if the storage is already initialized.
            // Otherwise it starts empty.
            if (bInited)
            {
                idx.Create(this);
            }
            
            // The returned number is the position in arrIndexes, used by indexfind.
            return arrIndexes.Add(idx);
        }

        /// <summary>
        /// Удаляет внутренний индекс.
        /// </summary>
        /// <param name="nIndex"></param>
        public void RemoveIndex(int nIndex)
        {
            if (nIndex >= 0 && nIndex < arrIndexes.Count)
            {
                // RemoveAt shifts later indexes down by one, so numbers handed out earlier for
                // them become stale.
                arrIndexes.RemoveAt(nIndex);
            }
        }

        /// <summary>
        /// Добавление в индексы.
        /// </summary>
        /// <param name="sa">Атрибуты записи</param>
        protected void AddIndexes(StorageAttributes sa)
        {
            // Every index must see each added record, otherwise lookups miss it.
            foreach (StorageIndex i in arrIndexes)
            {
                i.AddIndex(sa);
            }
        }

        /// <summary>
        /// Удаление из индексов.
        /// </summary>
        /// <param name="sa">Атрибуты записи</param>
        protected void DelIndexes(StorageAttributes sa)
        {
            foreach (StorageIndex i in arrIndexes)
            {
                i.DelIndex(sa);
            }
        }

        /// <summary>
        /// Удаление строки из индексов.
        /// </summary>
        /// <param name="sa">Атрибуты записи</param>
        protected void DelIndexRow(StorageAttributes sa)
        {
            foreach (StorageIndex i in arrIndexes)
            {
                i.DelIndexRow(sa);
            }
        }

        #endregion

        /// <summary>
        /// Сброс хранилища.
        /// </summary>
        public virtual void resetStg()
        {
        }

        /// <summary>
        /// Удаление документов пакета.
        /// </summary>
        /// <param name="pckId">Идентификатор пакета.</param>
        public virtual void deletePckDoc(string pckId)
        {
        }
    }
}
