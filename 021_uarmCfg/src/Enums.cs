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
        Config = 2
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
        /// <summary>
        /// По MQ-стандарту
        /// </summary>
        MQ = 1,
        /// <summary>
        /// МКС
        /// </summary>
        SVK_MQ = 2,
        /// <summary>
        /// Проверка статуса ЗК через обращение к сервису СВК ФИ
        /// </summary>
        SVK_HTTP = 3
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
        /// <summary>
        /// отправка запроса на проверка всех ЗК в документе
        /// </summary>
        Whole = 1,
        /// <summary>
        /// отправка запроса на каждую ЗК в документе
        /// </summary>
        Every = 2
    }

}
