using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Text;
using obveza.Tools;
using obveza.Sign;
using obveza.Logs.Platform;
using System.Collections.Generic;
using System.Threading.Tasks;
using obveza.Logs.SysLog.Serialization;
using obveza.Logs.SysLog;

namespace obveza.Logs
{
	/// <summary>
	/// Запись из лога
	/// </summary>
	public class LogRecord
	{
        /// <summary>
        /// Значение поля Prog записи в лог-файле
        /// </summary>
        public string Name { get { return Prog; } set { Prog = value; } }

		/// <summary>
		/// Тип записи
		/// </summary>
		public LogMsgTypes Type { get; protected set; }

		/// <summary>
		/// Время
		/// </summary>
		public string Time { get; protected set; }

		/// <summary>
		/// Компьютер
		/// </summary>
		public string Comp { get; protected set; }

		/// <summary>
		/// Пользователь
		/// </summary>
		public string User { get; protected set; }

        /// <summary>
        /// Действие
        /// </summary>
        public string Prog { get; protected set; }

		/// <summary>
		/// Текст
		/// </summary>
		public string Text { get; protected set; }
        /// <summary>
        /// Счет записей
        /// </summary>
		public int Count { get; set; }

        /// <summary>
        /// файл, относящийся к сообщению
        /// </summary>
        public string Filename { get; protected set; }

		/// <summary>
		/// Создание записи из параметров
		/// </summary>
		/// <param name="type"></param>
		/// <param name="time"></param>
		/// <param name="comp"></param>
		/// <param name="user"></param>
		/// <param name="prog"></param>
		/// <param name="text"></param>
		public LogRecord(LogMsgTypes type, string time, string comp, string user, string prog, string text)
		{
            Type = type;
            Time = time;
            Comp = comp;
            User = user;
            Prog = prog;
            Text = text;
		}

        /// <summary>
        /// Создание записи из параметров
        /// </summary>
        /// <param name="type"></param>
        /// <param name="time"></param>
        /// <param name="comp"></param>
        /// <param name="user"></param>
        /// <param name="prog"></param>
        /// <param name="text"></param>
        /// <param name="filename"></param>
        public LogRecord(LogMsgTypes type, string time, string comp, string user, string prog, string text, string filename)
        {
            Type = type;
            Time = time;
            Comp = comp;
            User = user;
            Prog = prog;
            Text = text;
            Filename = filename;
        }				


		/// <summary>
		/// Создание записи из массива строк
		/// </summary>
		/// <param name="rec"></param>
		public LogRecord(string[] rec)
        {
            try
            {
                Type = Translate(rec[0]);
                Time = rec[1];
                Comp = rec[2];
                User = rec[3];
                Prog = rec[4];
                Text = rec[5];
            }
            catch (Exception)
            {
                Type = LogMsgTypes.Error;
                Text = Logs.Properties.Resource.obvezaLogProtocolFormatViolationError;
            }
		}
		
		private static LogMsgTypes Translate(string strType)
		{
			switch (strType)
			{
				case "Error": return LogMsgTypes.Error;
				case "Warning": return LogMsgTypes.Warning;
				case "Info": return LogMsgTypes.Info;
				default: return LogMsgTypes.Trace;
			}
		}

		/// <summary>
		/// Перевод типа сообщения в текстовый вид
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string Translate(LogMsgTypes type)
		{
			switch(type)
			{
				case LogMsgTypes.Error: return "Error";
				case LogMsgTypes.Warning: return "Warning";
				case LogMsgTypes.Info: return "Info";
				default: return "Trace";
			}
		}

		/// <summary>
		/// Приведение к виду записи в лог-файле
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return String.Format("{6}{0}\x04{1}\x04{2}\x04{3}\x04{4}\x04{5}\x05", Translate(Type), Time, Comp, User, Prog, Text, (char)3);
		}
	}

	/// <summary>
	/// Очередь записей
	/// </summary>
	internal class LogQueue
	{
		/// <summary>
		/// Очередь записей лога
		/// </summary>
		readonly Queue queLog;

		/// <summary>
		/// Количество элементов в очереди
		/// </summary>
		public int Count { get { return queLog.Count; } }

		/// <summary>
		/// Конструктор
		/// </summary>
		internal LogQueue()
		{
			// создаем очередь
			queLog = Queue.Synchronized(new Queue(50));
		}

		/// <summary>
		/// Очередь пуста?
		/// </summary>
		internal bool IsEmpty { get { return queLog.Count == 0; } }

		/// <summary>
		/// Запись в очередь
		/// </summary>
		/// <param name="r"></param>
		internal void Poke(LogRecord r)
		{
			queLog.Enqueue(r);
		}

		/// <summary>
		/// Выталкивание из очереди
		/// </summary>
		/// <returns></returns>
		internal LogRecord Dequeue()
		{
			if (queLog.Count > 0 )
				return (LogRecord) queLog.Dequeue();
			return null;
		}
	}


	/// <summary>
	/// Запись логов в файл
	/// <para>
	/// Перед записью данных проверяем текущую дату. 
	/// При смене даты - закрываем файл со старой датой, начинаем писать в новый.
	/// При открытии нового файла проверяем, не был ли дополнительно открыт файл с той же датой - 
	/// в этом случае дописываем к имени счетчик (номер позиции в хронологии событий за данный день).
	/// </para>
	/// <para>
	/// При закрытии программы приложение должно выгрузить все записи из очереди
	/// </para> 
	/// </summary> 
	public class LogWriter
	{
		#region Переменные класса
		/// <summary>
		/// Файл для записи
		/// </summary>		
		StreamWriter swLog;

        /// <summary>
        /// мьютекс для синхронизации доступа к протоколу
        /// </summary>
        internal static readonly Mutex mtxLock = new Mutex();
		#endregion

		/// <summary>
		/// Конструктор
		/// </summary>
		internal LogWriter()
		{
		}

		/// <summary>
		/// Проверка прав доступа к файлу
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>		
		public static bool Check(string filename)
		{
			if (File.Exists(filename))
			{
				LogWriter l = new LogWriter();

				try
				{
					l.Open(filename, true);
					return true;
				}
				catch(IOException ioex)
				{
					ObvezaLog.Print(LogMsgTypes.Warning, Logs.Properties.Resource.obvezaLogProtocolCheck, ioex.Message);
				}
				finally
				{
					l.Close();
				}
			}
			return false;
		}

		/// <summary>
		/// Открытие файла лога для дальнейшей работы
		/// </summary>
		/// <param name="strFileName">Директория с именем файла</param>
		internal void Open(string strFileName)
		{
			Open(strFileName, false);
		}

		/// <summary>
		/// Открытие файла лога для дальнейшей работы
		/// </summary>
		/// <param name="strFileName">Директория с именем файла</param>
		/// <param name="onlyread">Открывать только для чтения</param>
        internal void Open(string strFileName, bool onlyread)
        {
            FileStream fs = null;
            try
            {
                mtxLock.WaitOne();
                // открываем || создаем файл
                bool exists_file = File.Exists(strFileName);
                fs = new FileStream(strFileName, FileMode.OpenOrCreate,
                        onlyread ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);
                // создаем поток записи
                // записи идут последовательно, без сдвига стрима в начало (используем FileShare.Read)
                if (!onlyread)
                    swLog = new StreamWriter(fs, Encoding.GetEncoding(1251)); // создание не потокобезопасное
                byte[] hash = new byte[32];

                if (exists_file)
                {
                    if (fs.Length < 32)
                    {
                        throw new FileLogException(String.Format(Logs.Properties.Resource.obvezaLogProtocolFileDamagedException, strFileName));
                    }
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Read(hash, 0, 32);

                    //подсчитаем хэш для файла
                    byte[] hashCalculated = CalcHash(fs);
                    if (!CompareHash(hash, hashCalculated))
                    {
                        throw new FileLogException(String.Format(Logs.Properties.Resource.obvezaLogProtocolFileDamagedException, strFileName));
                    }
                    checkLogFilename(fs);
                }
                else
                {
                    fs.Seek(32, SeekOrigin.Begin);

                    byte[] bName = Encoding.GetEncoding(1251).GetBytes(Path.GetFileName(strFileName));
                    byte[] bLen = BitConverter.GetBytes(bName.Length);
                    fs.Write(bLen, 0, sizeof(int));
                    fs.Write(bName, 0, bName.Length);

                    hash = CalcHash(fs);
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.Write(hash, 0, 32);
                }
                fs.Seek(0, SeekOrigin.End);
            }
            catch (Exception ex)
            {
                if (!LogHash.IsAIBRecoveryState)
                    throw;
                ObvezaLog.PrintFileName(LogMsgTypes.Error, Logs.Properties.Resource.obvezaLogFileDamagedErrorCaption,
                    strFileName, string.Format(Logs.Properties.Resource.obvezaLogProtocolFileDamagedError, strFileName, ex.Message));
            }
            finally
            {
                if (onlyread && fs != null)
                    fs.Close();
                mtxLock.ReleaseMutex();
            }
        }

        private void checkLogFilename(FileStream log_stream)
        {
            log_stream.Seek(32, SeekOrigin.Begin);
            byte[] bLen = new byte[4];
            if (log_stream.Read(bLen, 0, sizeof(Int32)) != sizeof(Int32))
            {
                throw new FileLogException(string.Format(
                        Logs.Properties.Resource.obvezaLogProtocolInternalNameReadingFailsException, log_stream.Name));
            }
            Int32 len = BitConverter.ToInt32(bLen, 0);

            byte[] bName = new byte[len];
            if (log_stream.Read(bName, 0, len) != len)
            {
                throw new FileLogException(String.Format(
                        Logs.Properties.Resource.obvezaLogWrongProtocolFileNameException, log_stream.Name));
            }

            var orig_log_filename = Path.GetFileName(log_stream.Name);
            if (String.Compare(Encoding.GetEncoding(1251).GetString(bName), orig_log_filename) != 0)
            {
                throw new FileLogException(String.Format(
                        Logs.Properties.Resource.obvezaLogProtocolFileRenamedError, log_stream.Name));
            }
        }

        /// <summary>
		/// Закрытие лога
		/// </summary>
		internal void Close()
        {
            try
            {
                mtxLock.WaitOne();
                if (swLog != null)
                {
                    try
                    {
                        writeHash();
                    }
                    finally
                    {
                        swLog.Close();
                    }
                }
                swLog = null;
            }
            catch (Exception)
            {
                // что - то еще можно сделать, когда лог уже неизвестно как ?
            }
            finally
            {
                mtxLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// вычисляем и пишем hash в начало файла
        /// </summary>
        internal void writeHash()
        {
            // вычисляем hash 
            byte[] hash = CalcHash(swLog.BaseStream);
            // пишем hash в устройство и в файл
            // позиционируемся в начало файла и пишем 32 байта hash
            swLog.BaseStream.Seek(0, SeekOrigin.Begin);
            swLog.BaseStream.Write(hash, 0, 32);
            // выталкиваем буфера записи
            swLog.Flush();
            // позиционируемся в конец, для дозаписи сообщений
            swLog.BaseStream.Seek(0, SeekOrigin.End);
        }


		private byte[] CalcHash(Stream str)
        {
            // позиционируемся в начало
            str.Seek(32, SeekOrigin.Begin);
			
			// вычисляем hash кодируемого файла
            return HashProxy.HashStream(str);
		}

		#region Запись лога
		/// <summary>
		/// Вывод записей в протокол
		/// </summary>
		internal void Write(List<LogRecord> arrRecs)
		{
			try
			{
				mtxLock.WaitOne();

				foreach(LogRecord rec in arrRecs)
				{
					swLog.WriteLine(rec.ToString());
				}

				swLog.Flush();
			}
			finally
			{
				mtxLock.ReleaseMutex();
			}
		}

        private static bool CompareHash(byte[] h1, byte[] h2)
        {
            if (h1.Length != h2.Length) return false;
            for (int i = 0; i < h1.Length; i++)
            {
                if (h1[i] != h2[i]) return false;
            }
            return true;
        }

		#endregion

		#region Характеристики
		/// <summary>
		/// Размер файла
		/// </summary>
		public long FileSize
		{
			get 
			{
				if (swLog != null) return swLog.BaseStream.Length;
				else return -1;
			}
		}
		#endregion

		#region Чтение лога
        /// <summary>
        /// проверяем что это правильный лог
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="fullfilename"></param>
        private static void CheckLogName(FileStream fs, string fullfilename)
        {
            fs.Seek(32, SeekOrigin.Begin);
            byte[] bLen = new byte[4];
            fs.Read(bLen, 0, 4);
            Int32 len = BitConverter.ToInt32(bLen, 0);
            byte[] bName = new byte[len];
            if (fs.Read(bName, 0, len) != len)
            {
                throw new FileLogException(String.Format(Logs.Properties.Resource.obvezaLogWrongProtocolFileNameException, fullfilename));
            }
			var orig_filename = Encoding.GetEncoding(1251).GetString(bName);
            if (String.Compare(orig_filename, Path.GetFileName(fullfilename)) != 0)
            {
                throw new FileLogException(String.Format(
                        Logs.Properties.Resource.obvezaLogWrongProtocolFileNameException, fullfilename) +
                        ". " + String.Format(Logs.Properties.Resource.obvezaLogDemandName, orig_filename));
            }
        }

        /// <summary>
        /// заполняем список записями из лога
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        private static List<LogRecord> ReadLogFromFileStream(FileStream fs)
        {
            List<LogRecord> arrFileRecords = new List<LogRecord>();

            using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(1251)))
            {
                skipUntil(sr, (char)3);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    StringBuilder accumulator = new StringBuilder(line); // для многострочных записей
                    //если позиция была после окончания записи - может получиться пустая строка, поэтому идем в цикл
                    while (line == "" || line[line.Length - 1] != (char)5)
                    {
                        line = sr.ReadLine();
                        if (line == null) break;
                        accumulator.Append("\n" + line);
                    }

                    string[] rec = accumulator.ToString().Trim(new char[] { (char)3, (char)5 }).Split((char)4);
                    LogRecord lrec = new LogRecord(rec);
                    arrFileRecords.Add(lrec);
                }
                return arrFileRecords;
            }
        }

        /// <summary>
        /// пропускаем данные, пока не встретим заданный символ
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="ch"></param>
        private static void skipUntil(StreamReader sr, char ch)
        {
            int c;
            do
            {
                c = sr.Read();
            }
            while (c != ch && c != -1);
        }

        /// <summary>
		/// Чтение всего лога
		/// </summary>
		/// <param name="fullfilename">Полное имя файла</param>
		/// <returns></returns>
		public static List<LogRecord> ReadLog(string fullfilename)
		{
            return ReadLog(fullfilename, -1, true);
		}

        /// <summary>
        /// Чтение всего лога
        /// </summary>
        /// <param name="fullfilename">Полное имя файла</param>
        /// <returns></returns>
        public static List<LogRecord> ReadLog(string fullfilename, long offset, bool checkhash)
        {
            mtxLock.WaitOne();
            try
            {
                using (FileStream fs = new FileStream(fullfilename, FileMode.Open,
                        FileAccess.Read, FileShare.ReadWrite))
                {
                    if (checkhash && fs.Length > 0)
                    {
                        byte[] hash = new byte[32];
                        fs.Read(hash, 0, 32);

                        //подсчитаем хэш для файла
                        byte[] hashCalculated = HashProxy.HashStream(fs);
                        if (!HashProxy.CompareHash(hash, hashCalculated))
                        {
                            throw new FileLogException(String.Format(Logs.Properties.Resource.obvezaLogProtocolFileDamagedException, fullfilename));
                        }
                        CheckLogName(fs, fullfilename);
                    }

                    if (fs.Length == 0) return new List<LogRecord>(); // empty log file

                    if (offset > 0)
                    {
                        fs.Seek(offset + 32, SeekOrigin.Begin);
                    }
                    else if (offset == 0)
                    {
                        fs.Seek(32, SeekOrigin.Begin);
                    }
                    return ReadLogFromFileStream(fs);
                }
            }
            catch (Exception)
            {
                throw new FileLogException(String.Format(Logs.Properties.Resource.obvezaLogWrongProtocolFileFormatException, fullfilename));
            }
            finally
            {
                mtxLock.ReleaseMutex();
            }
        }

        /// <summary>
        /// Прочитать только CountLastRecs последних записей
        /// </summary>
        /// <param name="fullfilename"></param>
        /// <param name="CountLastRecs"></param>
        /// <returns></returns>
        public static List<LogRecord> ReadLogLastRecs(string fullfilename, int CountLastRecs = 0)
        {
            mtxLock.WaitOne();
            try
            {
                using (FileStream fs = new FileStream(fullfilename, FileMode.Open,
                        FileAccess.Read, FileShare.ReadWrite))
                {
                    CheckLogName(fs, fullfilename);
                    var filerecs = ReadLogFromFileStream(fs);
                    if (CountLastRecs > 0 && CountLastRecs < filerecs.Count)
                    {
                        var filerecs_last = new LogRecord[CountLastRecs];
                        filerecs.CopyTo(filerecs.Count - CountLastRecs, filerecs_last, 0, CountLastRecs);
                        return new List<LogRecord>(filerecs_last);
                    }
                    else
                        return filerecs;
                }
            }
            finally
            {
                mtxLock.ReleaseMutex();
            }
        }
		#endregion
    }
	#region class ObvezaLog
	/// <summary>
	/// Класс ObvezaLog - протоколирование работы приложения
	/// <para>
	/// Протоколирование сведено к максимально простой схеме - посредством класса является возможность записи сообщений в лог-файл и в Windows EventLog. 
	/// Объект класса является статическим и создается автоматически средствами .NET – нет необходимости в создании экземпляра класса.
	/// При работе с протоколом используется вся иерархия сообщений по принципу .NET Events. В связи с тем, что обработка сообщений проходит в отдельном потоке, методы работы с лог-файлом также работают независимо от потока, из которого поступило сообщение. 
	/// О закрытии приложения говорит метод Done() - именно конец приложения является моментом закрытия лог-файла и окончания работы протоколирования.
	/// </para>
	/// </summary>
    public interface ILoggger
    {
        void Print(LogMsgTypes type, string strAction, string strText, string fileName);
    }

	public class ObvezaLog : ILoggger
	{
        private static ObvezaLog _defaultLogger = new ObvezaLog();
        internal static readonly ILoggger _logger = _defaultLogger;

        /// <summary>
        /// Типы сообщений в написании шлюзов
        /// </summary>
        public const LogMsgTypes MSG_ERROR = LogMsgTypes.Error, MSG_FATAL = LogMsgTypes.Error,
            MSG_INFO = LogMsgTypes.Info, MSG_DEBUG = LogMsgTypes.Trace;

        /// <summary>
        /// блокиратор записи сообщений в протокол
        /// </summary>
        private readonly object _logWriterLock = new object();

        /// <summary>
        /// для записи информации в протокол используем единственный экземпляр LogWriter
        /// </summary>
        private LogWriter logWriter = new LogWriter();

        /// <summary>
        /// Очередь записей лога
        /// </summary>
        private readonly LogQueue _logQueue = new LogQueue();

        /// <summary>
        /// Статистика записи в протокол
        /// </summary>
        private readonly LogStatistics _logStat = new LogStatistics();

        #region SysLog support (transports: UDP, TCP)
        /// <summary>
        /// SysLog-протокол
        /// </summary>
        private SyslogManager _syslog = null;

		/// <summary>
		/// Синхронизация обращения к syslog-серверу
		/// </summary>
        private readonly object _sysLogLock = new object();
		
		/// <summary>
        /// Идентификатор источника событий для syslog
        /// </summary>
        private string _sysLogSource;
        
        /// <summary>
		/// Синхронизация записи сообщений в EventLog
		/// </summary>
        private readonly object _eventLogLock = new object();

        #endregion

        /// <summary>
        /// Журнал в ОС Windows
        /// </summary>
        private LogEvent _eventLog = null;

        /// <summary>
        /// Инициализация выполняется один раз
        /// </summary>
        private volatile bool bInited = false;

        /// <summary>
        /// Завершение работы потока
        /// </summary>
        private volatile bool bTerminate = false;

        /// <summary>
        /// Поток для записи протокола в лог-файл
        /// </summary>
        private Thread thrLogWrite;

        /// <summary>
        /// Текущая дата
        /// </summary>
        private DateTime now = DateTime.Now;

        /// <summary>
        /// Имя журнала
        /// </summary>
        private string strLogFileName;

        public static void setResourceCulture(string culture)
        {
            Logs.Properties.Resource.Culture = (culture == "ru") ? new System.Globalization.CultureInfo("ru-RU") :
                                    new System.Globalization.CultureInfo("en");
        }

        /// <summary>
        /// где храним логфайлы - основной каталог
        /// </summary>
        public static MainLogsDirectory MainLogsDirectory { get; protected set; }
        public static string ProductName { get; protected set; }
        public static string LastCrashLogFileName { get; protected set; }
        public static string LogFileName { get { return _defaultLogger.strLogFileName; } }
        public class PrintRecordEventArgs
            : EventArgs
        {
            #region Свойства

            /// <summary>
            /// запись для сообщения
            /// </summary>
            public List<LogRecord> Records { get; protected set; }

            #endregion

            #region Конструктор

            /// <summary>
            ///  конструктор для инициализации запись для сообщения
            /// </summary>
            /// <param name="recs"></param>
            public PrintRecordEventArgs(LogRecord[] recs)
            {
                Records = new List<LogRecord>(recs);
            }

            #endregion
        }

        // Делегат для сообщения
        public delegate void PrintRecordHandler(object sender, PrintRecordEventArgs e);

        // Событие появления протокольного сообщения
        public static event PrintRecordHandler OnPrint;
        /// <summary>
        /// асинхронный вызов события OnPrint - обертка
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="printRecordEvent"></param>
        private static async void DoPrintEvent(object sender, PrintRecordEventArgs printRecordEvent)
        {
            await Task.Run(() => { if (OnPrint != null) OnPrint(sender, printRecordEvent); return; });
        }

        // Событие смены имени протокола
        public static event EventHandler OnLogNameChanged;
        private static void DoNameChangedDelegate()
        {
            if (OnLogNameChanged != null)
                OnLogNameChanged(null, System.EventArgs.Empty);
        }
		
		/// <summary>
		/// Смена даты - начало нового лога
		/// </summary>
		private bool newLog = false;

		/// <summary>
		/// Флаг записи протокола
		/// </summary>
		private bool bUseTrace = true;

        public static bool UseTrace
        {
            get { return _defaultLogger.bUseTrace; }
            set { _defaultLogger.bUseTrace = value;
                  PrintArgs(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogProtocolCaption, Logs.Properties.Resource.obvezaLogProtocolMessage, _defaultLogger.bUseTrace ? Logs.Properties.Resource.obvezaLogProtocolAllowed : Logs.Properties.Resource.obvezaLogProtocolForbidden);
            }
        }

        [Serializable]
        public sealed class ObvezaLogException : Exception
        {
            public ObvezaLogException(string message)
                : base(message)
            { }
            public ObvezaLogException(string msg, Exception inner_exception)
                : base(msg, inner_exception)
            { }
            private ObvezaLogException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            { }
        }

        /// <summary>
        /// Супер-конструктор - создание функционала
        /// </summary>
        public static Exception Init(MainLogsDirectory directory, string product_name, string logevent_sourcename)
        {
            return _defaultLogger.InitLogger(directory, product_name, logevent_sourcename);
        }
        internal Exception InitLogger(MainLogsDirectory directory, string product_name, string logevent_sourcename)
        {
            MainLogsDirectory = directory;
            ProductName = product_name;
            // Лог-файл
            try
            {
                strLogFileName = directory.createLogFile();
                logWriter.Open(strLogFileName);
                bInited = true;
                Print(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogInitializationCaption, string.Format(Logs.Properties.Resource.obvezaLogInitializationMessage, strLogFileName));

                lock (_eventLogLock)
                {
                    try
                    {
                        _eventLog = new LogEvent(logevent_sourcename);
                    }
                    catch (Exception exel)
                    {
                        PrintArgs(LogMsgTypes.Error, Logs.Properties.Resource.obvezaLogInitializationCaption + " EventLog", Logs.Properties.Resource.obvezaLogInitErrorCaption + " EventLog: {0}", exel.Message);
                        _eventLog = null;
                    }
                }

                // создаем поток записи сообщений
                thrLogWrite = new Thread(new ThreadStart(procLogWrite));
				thrLogWrite.Name = Logs.Properties.Resource.obvezaLogWriterThreadName;
                thrLogWrite.Start();
				bUseTrace = true;
				return null;
            }
            catch (Exception ex)
            {
                try
                {
                    strLogFileName = ErrorHashFile.createFile();
                    logWriter.Open(strLogFileName);
                    bInited = true;

                    Print(LogMsgTypes.Error, Logs.Properties.Resource.obvezaLogInitErrorCaption, Logs.Properties.Resource.obvezaLogInitErrorMessage);
                    Print(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogInitializationCaption, string.Format(Logs.Properties.Resource.obvezaLogInitializationMessage, strLogFileName));

                    // создаем поток записи сообщений несмотря ни на что
                    thrLogWrite = new Thread(new ThreadStart(procLogWrite));
                    thrLogWrite.Name = Logs.Properties.Resource.obvezaLogWriterThreadName;
                    thrLogWrite.Start();
                    bUseTrace = true;
                    return ex;
                }
                catch (Exception einner)
                { 
                    // приложение закрывается, поэтому мы закрываем поток записи протокола, файл лога
                    logWriter.Close();
                    logWriter = null;
                    Print(LogMsgTypes.Error, Logs.Properties.Resource.obvezaLogInitErrorCaption, String.Format(Logs.Properties.Resource.obvezaLogFileDamagedError, einner.Message));
                    throw new ObvezaLogException(Logs.Properties.Resource.obvezaLogProtocolInitErrorException, einner);
                }
            }
        }

        /// <summary>
        /// Инициализация логгера
        /// </summary>
        /// <param name="directory"></param>
        public static void initLogRecovery(MainLogsDirectory directory)
        {
            _defaultLogger.InitLogRecovery(directory);
        }
        internal void InitLogRecovery(MainLogsDirectory directory)
        {
            MainLogsDirectory = directory;
            LogHash.IsAIBRecoveryState = true;
            directory.createLogFile();
        }
        /// <summary>
        /// Инициализация SysLog протокола
        /// </summary>
        public static void initSystemLogs(ObvezaLogsConfig logs_config)
        {
            _defaultLogger.InitSystemLogs(logs_config);
        }
        internal void InitSystemLogs(ObvezaLogsConfig logs_config)
        {
            _sysLogSource = logs_config.SysLogSource;
            string sSysLogName = " SysLog";

            // SysLog?
            if (logs_config.UseSysLog)
            {
                string _sSysLogHost;
                int _iSysLogPort;
                SysLogSettingsTransport _eSysLogProtocol;

                try
                {
                    _sSysLogHost = logs_config.SysLogHost;
                    _iSysLogPort = int.Parse(logs_config.SysLogPort.Trim());
                    _eSysLogProtocol = (logs_config.SysLogProtocol.ToLower().Trim().Equals("tcp")) ?
                        SysLogSettingsTransport.TCP : SysLogSettingsTransport.UDP;

                    PrintArgs(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogInitializationCaption + " SysLog",
                        "host: {0}, port: {1}, protocol: {2}",
                        _sSysLogHost, _iSysLogPort, _eSysLogProtocol);

                    SyslogSender _senderSyslog = new SyslogSender(_eSysLogProtocol, _sSysLogHost, _iSysLogPort);

                    lock (_sysLogLock)
                    {
                        _syslog = new SyslogManager(_senderSyslog, new SyslogRfc5424MessageSerializer(), 10);
                        _syslog.Start();
                        _syslog.WaitUntilStarted(-1);
                    }
                }
                catch (Exception esyslog)
                {
                    PrintArgs(LogMsgTypes.Error, Logs.Properties.Resource.obvezaLogInitializationCaption + sSysLogName,
                        Logs.Properties.Resource.obvezaLogInitErrorCaption + sSysLogName + ": {0}", esyslog.Message);
                    lock (_sysLogLock)
                    {
                        _syslog = null;
                    }
                }

            }
            else
            {
                Print(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogInitializationCaption + sSysLogName,
                    string.Format(Logs.Properties.Resource.obvezaLogDisabled, sSysLogName));
            }

            // система записи событий в журнал ОС Windows?
            if (!logs_config.UseEventLog)
            {
                sSysLogName = " EventLog";
                LogRecord rec_evlog = new LogRecord(LogMsgTypes.Info, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"),
                    Environment.MachineName, Environment.UserName, Logs.Properties.Resource.obvezaLogInitializationCaption + sSysLogName,
                    "", string.Format(Logs.Properties.Resource.obvezaLogDisabled, sSysLogName));

                lock (_eventLogLock)
                {
                    if (_eventLog != null)
                    {
                        _eventLog.Print(rec_evlog);
                    }
                    _eventLog = null; // отключаем использование
                }

                Print(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogInitializationCaption + sSysLogName,
                    string.Format(Logs.Properties.Resource.obvezaLogDisabled, sSysLogName));
            }
        }

		/// <summary>
		/// Завершение работы - разрушение функционала и закрытие лога
		/// </summary>
        public static void Done()
        {
            _defaultLogger.DoneLogger();
        }
        internal void DoneLogger()
        {
            if (thrLogWrite != null)
            {
                // оповещаем об окончании
                bTerminate = true;
                // ждем пока очередь полка закончится
                if (!thrLogWrite.Join(10000))
                    // прерывание работы потока 
                    thrLogWrite.Abort();
            }

            lock (_sysLogLock)
            {
                if (_syslog != null)
                {
                    _syslog.Stop();
                    _syslog.WaitUntilStopped(10000);
                }
            }

            if (logWriter != null)
                logWriter.Close();
            bInited = false;
        }

		/// <summary>
		/// Проверка даты
		/// </summary>
		private void checkDate()
		{
			if (now.Date == DateTime.Now.Date)
				return;
			newLog = true;
		}

		/// <summary>
		/// Проверка размера файла
		/// </summary>
		private void checkSize()
		{
			if (logWriter.FileSize < 5 << 20)
				return;
			newLog = true;
		}

		/// <summary>
		/// Новый файл при смене даты
		/// </summary>
		public static void startNewLog()
		{
            _defaultLogger.startNewLog(false);
		}

		/// <summary>
		/// Создание нового файла
		/// </summary>
        /// <param name="overdate">Новый файл создается при пересечении даты или размера</param>
		private void startNewLog(bool overdate)
		{
			if (logWriter == null)
				throw new ObvezaLogException(Logs.Properties.Resource.obvezaLogProtocolNotOpenException);
			try
			{
				// создаем новый протокол
				string strOldFileName = strLogFileName;
				strLogFileName = MainLogsDirectory.createLogFile();

				// первый элемент журнала новой записи - имя старого и нового файлов
				List<LogRecord> arrRecs = new List<LogRecord>();
				arrRecs.Add(GenRecord(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogProtocolCaption, Logs.Properties.Resource.obvezaLogNextProtocolFileIs, strLogFileName));

                lock (_logWriterLock)
                {
                    // записываем последную запись старого файла
                    logWriter.Write(arrRecs);
                    // закрываем старый протокол
                    logWriter.Close();

                    // открываем новый протокол
                    logWriter.Open(strLogFileName);
                    if (!String.IsNullOrEmpty(strOldFileName) | overdate) // при пересечении даты - протокол не первый
                    {
                        // записываем первую запись нового файла
                        arrRecs.Clear();
                        arrRecs.Add(GenRecord(LogMsgTypes.Info, Logs.Properties.Resource.obvezaLogJournalCaption, Logs.Properties.Resource.obvezaLogPrevProtocolFileWas, strOldFileName));
                        logWriter.Write(arrRecs);
                    }
                }
				// обновляем дату
				now = DateTime.Now.Date;
				// сброс флага даты
				newLog = false;
                // событие смены имени лога
                DoNameChangedDelegate();
			}
			catch (Exception ex)
			{
                logWriter.Close();
                logWriter = null;
                bInited = false;
				throw new ObvezaLogException(Logs.Properties.Resource.obvezaLogProtocolInitErrorException, ex);
			}
		}

		/// <summary>
		/// Процедура записи протокола
		/// </summary>
		private void procLogWrite()
		{
			try
			{
				// формируем пакет записей
				List<LogRecord> arrRecs = new List<LogRecord>(50);
				// флаг, указывающий что были события записи в лог и нужно выполнить сброс лог-файла
				bool isLogFlushRequired = false; 

				try
				{
					do
					{
                        fillLogRecordsList(arrRecs);
						// обрабатываем очередь записей
						if (arrRecs.Count > 0)
						{
                            procLogRecords(arrRecs);
							// после записи протокола проверяем дату протокола/размер, начинаем новый файл
							checkDate();
							checkSize();
							// создание нового файла
							if (newLog) startNewLog(true);

							isLogFlushRequired = true;
						}
						else
						{
							// если изменения записывались в файл - сброс с синхронизацией файла
							if (isLogFlushRequired) 
							{ 
								lock (_logWriterLock) {
									logWriter.writeHash();
								}
								isLogFlushRequired = false; 
							}
							Task.Delay(500).Wait();
						}
					} while (!bTerminate || !_logQueue.IsEmpty); // очередь пуста и процессор завершает работу
				}
				finally
				{
					logWriter.Close();
				}
			}
			catch (Exception ex)
			{
				// ошибка в потоке записи лога - есть возможность записать в crash-файл последнюю ошибку
				PrintCrash("CrashLog", "{0}: {1} - {2}", LogRecord.Translate(LogMsgTypes.Error), System.Threading.Thread.CurrentThread.Name,
					Logs.Properties.Resource.obvezaLogProtocolWriteError + ex.ToString());
			} 
		}

		/// <summary>
		/// Формирование буфера для записи из очереди
		/// </summary>
		private void fillLogRecordsList(List<LogRecord> arrRecs)
		{
			int iBufferSize = 0;
			LogRecord recCurrent = null;
			// выбираем из очереди по мере поступления записи
			while ((recCurrent = _logQueue.Dequeue()) != null)
			{
				arrRecs.Add(recCurrent);
				// столько записей соберем
				iBufferSize++;
				// если буфер заполнен - выходим
				if (iBufferSize == arrRecs.Capacity)
				    break;
			}
		} // fillLogRecordsList

		
		/// <summary>
		/// Печать записей
		/// </summary>
		/// <param name="arrRecs"></param>
		private void procLogRecords(List<LogRecord> arrRecs)
		{
			// пишем информацию в файл
			lock (_logWriterLock) {
				logWriter.Write(arrRecs);
			}

			// если произошло подписка на события печати в лог - оповещаем подписчиков
			DoPrintEvent(thrLogWrite, new PrintRecordEventArgs(arrRecs.ToArray()));

            // SysLog протокол? если его нет - выходим
            lock (_sysLogLock)
            {
				if (_syslog != null) {

                    try
                    {
                        foreach (LogRecord rec in arrRecs)
                        {
                            SyslogMessage message = _translateRecordToSysLogMessage(rec);
                            _syslog.Push(message);
                        }
                    }
                    catch (Exception esyslog)
                    {
                        string source = "SysLog";
                        PrintArgs(LogMsgTypes.Error, source, Logs.Properties.Resource.obvezaLogCriticalErrorException,
                            source, esyslog.Message);
                    }
				}
            }

			// запись в EventLog, если он поддерживается в системе 
            // регистрация в Windows-журнале
            lock (_eventLogLock)
            {
                if (_eventLog != null)
                {
                    try
                    {
                        foreach (LogRecord rec in arrRecs)
                        {
                            _eventLog.Print(rec);
                        }
                    }
                    catch (Exception excel)
                    {
                        string source = "EventLog";
                        PrintArgs(LogMsgTypes.Error, source, Logs.Properties.Resource.obvezaLogCriticalErrorException,
                            source, excel.Message);
                    }
                }
            }

			// очищаем буфер для записей
			arrRecs.Clear();           
        } // procLogRecords

        /// <summary>
        /// translation for syslog
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private SyslogMessage _translateRecordToSysLogMessage(LogRecord record)
        {
            SyslogMessage.SyslogMessageData _sysLogMessageRecord = new SyslogMessage.SyslogMessageData(record, Facility.UserLevelMessages, _sysLogSource,
                                    record.Text);
            SyslogMessage _syslogMessage = new SyslogMessage(_sysLogMessageRecord);
            return _syslogMessage;
        }

        /// <summary>
		/// Генерация записи
		/// </summary>
		/// <param name="type"></param>
		/// <param name="strAction"></param>
		/// <param name="strText"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		private static LogRecord GenRecord(LogMsgTypes type, string strAction, string strText, params object[] args)
		{
            return new LogRecord(type, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"),
								Environment.MachineName, Environment.UserName, strAction, String.Format(strText, args));
		}

        /// <summary>
        /// Вывод сообщения в протокол с именем вызывающего метода
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strFormat"></param>
        /// <param name="args"></param>
        public static void PrintEx(LogMsgTypes type, string strFormat, params Object[] args)
        {
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
            System.Diagnostics.StackFrame[] arF = st.GetFrames();
            String strMethodName = arF[(arF.Length > 1) ? 1 : 0].GetMethod().Name;

            Print(type, strMethodName, String.Format(strFormat, args));
        }

		/// <summary>
		/// вывод сообщения в протокол с описанием файла
		/// </summary>
		/// <param name="type"></param>
		/// <param name="strAction"></param>
		/// <param name="fileName"> </param>
		/// <param name="strFormat"></param>
		/// <param name="args"></param>
		public static void PrintFileName(LogMsgTypes type, string strAction, string fileName, string strFormat, params object[] args)
		{
			_logger.Print(type, strAction, String.Format(strFormat, args), fileName);
		}

        /// <summary>
		/// Вывод сообщения в протокол (с динамическим сообщением)
		/// </summary>
		/// <param name="type"></param>
		/// <param name="strAction"></param>
		/// <param name="strFormat"></param>
		/// <param name="args"></param>
		public static void PrintArgs(LogMsgTypes type, string strAction, string strFormat, params object[] args)
        {
			Print(type, strAction, String.Format(strFormat, args));
        }

		/// <summary>
		/// Запись произвольного действия
		/// </summary>
		/// <param name="type"></param>
		/// <param name="strAction"></param>
		/// <param name="strText"></param>
		public static void Print(LogMsgTypes type, string strAction, string strText)
		{
			_logger.Print(type, strAction, strText, "");
        }

        public void Print(LogMsgTypes type, string strAction, string strText, string fileName)
		{
			if (type == LogMsgTypes.Trace && !bUseTrace) 
				return;

            LogRecord rec = new LogRecord(type, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff"), Environment.MachineName,
                                Environment.UserName, strAction, strText, fileName);
            // отправляем в очередь
            _logQueue.Poke(rec);

			// статистика вывода
            _logStat.Increment(type);
          
			if (!bInited)
			{
                // т.к. запись в лог-файл не инициализирована - запись в файл сбоев
                PrintCrash("CrashLog", "{0}: {1} - {2}", LogRecord.Translate(type), strAction, strText);
			}
		}

		/// <summary>
		/// Протокол восстановления логов - запись в отдельный файл во временном каталоге
		/// </summary>
		/// <param name="strFormat"></param>
		/// <param name="args"></param>
		public static void PrintLogRecovery(string strFormat, params Object[] args)
		{
			_defaultLogger.PrintCrash("LogRecovery", strFormat, args);
		}

		/// <summary>
		/// Протокол падения врезультате непредвиденной ошибки - писать, если произошли проблемы с лог-файлом и вывод в него не возможен
		/// </summary>
		private void PrintCrash(string fileCrach, string frmtStr, params object[] args)
		{
			var sCrashLog = GenerateLogName(ProductName + fileCrach);
			LastCrashLogFileName = sCrashLog;
            fileCrach = sCrashLog;

            try
            {
                string strRecord = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss - ") + String.Format(frmtStr + "\n", args);
				File.AppendAllText(fileCrach, strRecord, Encoding.GetEncoding(1251));
			}
			catch
			{
			}
		}

		/// <summary>
		/// в wins temp - строим имя файла
		/// </summary>
		/// <param name="pref"></param>
		/// <returns></returns>		
		private string GenerateLogName(string pref)
		{
			return Path.Combine(Path.GetTempPath(), pref + DateTime.Now.ToString("yyyyMMddHHmm") + ".log");
		}
		
	} // class ObvezaLog
	#endregion
}
