namespace uarm.Cfg
{
    /// <summary>
    /// Состояние конфигурации
    /// </summary>
    public enum ConfigStage
    {
        /// <summary>
        /// Начальный конфиг (при формировании запроса на установку АРМ). Новая запись в БД, state_status = 0                        
        /// </summary>
        Install = 0,
        /// <summary>
        /// Первый запуск конфигурации, т.е. первый запуск АРМ на рабочей станции. Обновление записи в БД, state_status = 1
        /// </summary>
        Initial = 1,
        /// <summary>
        /// Обычная конфигурация, которая вызывается при каждом запуске АРМ. Обновление записи в БД, state_status = 2
        /// </summary>
        Config = 2,
        BeforeInstall = Install,
        Installed = Initial
    }

    /// <summary>
    /// Тип интерфейса получения документов
    /// </summary>
    public enum InterfaceType
    {
        /// <summary>
        /// По File-стандарту
        /// </summary>
        File = 0,
        FS = File, FileSystem = File, Folder = File, Catalog = File, it_files = File,
        /// <summary>
        /// По MQ-стандарту
        /// </summary>
        MQ = 1,
        MessageQueue = MQ, WebSphereMQ = MQ, it_queues = MQ,
        /// <summary>
        /// МКС
        /// </summary>
        SVK_MQ = 2,
        SvkMQ = SVK_MQ, WSMQOverSVK = SVK_MQ, WmqClient = SVK_MQ, it_mq = SVK_MQ,
        /// <summary>
        /// Проверка статуса ЗК через обращение к сервису СВК ФИ
        /// </summary>
        SVK_HTTP = 3,
        SvkHTTP = SVK_HTTP, HTTPOverSVK = SVK_HTTP, WebService = SVK_HTTP, Http = SVK_HTTP, it_http = SVK_HTTP,
        /// <summary>
        /// AMQP (клиент); FilesystemThreaded: канал, принимающий сообщения по одному, без просмотра списка
        /// </summary>
        Amqp = 4,
        it_amqp = Amqp, FilesystemThreaded = Amqp,
        /// <summary>
        /// Общий интерфейс
        /// </summary>
        Common = 5
    }

    /// <summary>
    /// Метод отправки запроса на проверку на парковой ЭП
    /// </summary>
    public enum ZKMethod
    {
        /// <summary>
        /// Проверка не выполняется
        /// </summary>
        Nothing = 0,
        Variant1 = Nothing, None = Nothing,
        /// <summary>
        /// отправка запроса на проверка всех ЗК в документе
        /// </summary>
        Whole = 1,
        Variant2 = Whole, MethodA = Whole,
        /// <summary>
        /// отправка запроса на каждую ЗК в документе
        /// </summary>
        Every = 2,
        Variant3 = Every, MethodB = Every,
        /// <summary>
        /// Не показывать (нет выбранного элемента списка)
        /// </summary>
        notshow = -1
    }

}
