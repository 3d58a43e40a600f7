namespace obveza.Transport.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("obveza.Transport.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в описании порта.
        /// </summary>
        internal static string addressFormatError {
            get {
                return ResourceManager.GetString("addressFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доступ в Интернет не был установлен.
        /// </summary>
        internal static string AmqpConnectionFailed {
            get {
                return ResourceManager.GetString("AmqpConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сертификат не указан
        /// </summary>
        internal static string CertificateAbsent {
            get {
                return ResourceManager.GetString("CertificateAbsent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доставить файл {0} (да/нет)?.
        /// </summary>
        internal static string confirmMessageText {
            get {
                return ResourceManager.GetString("confirmMessageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введен повторяющийся адрес хоста.
        /// </summary>
        internal static string duplicateAddressError {
            get {
                return ResourceManager.GetString("duplicateAddressError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Транспортный модуль.
        /// </summary>
        internal static string messageBoxHeaderText {
            get {
                return ResourceManager.GetString("messageBoxHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка номера порта.
        /// </summary>
        internal static string portFormatError {
            get {
                return ResourceManager.GetString("portFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка параметров аутентификации:.
        /// </summary>
        internal static string svkAuthentication {
            get {
                return ResourceManager.GetString("svkAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  - успешно.
        /// </summary>
        internal static string svkAuthenticationIsSuccessful {
            get {
                return ResourceManager.GetString("svkAuthenticationIsSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка аутентификации, попытка соединения с HTTP-сервером завершилась неудачей..
        /// </summary>
        internal static string SvkAuthError {
            get {
                return ResourceManager.GetString("SvkAuthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение установлено!.
        /// </summary>
        internal static string svkConnected {
            get {
                return ResourceManager.GetString("svkConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка соединения с HTTP.
        /// </summary>
        internal static string SvkHTTPConnCheckingCaption {
            get {
                return ResourceManager.GetString("SvkHTTPConnCheckingCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес источника - {0}.
        /// </summary>
        internal static string SvkHTTPConnCheckingDetails {
            get {
                return ResourceManager.GetString("SvkHTTPConnCheckingDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проверка связи с HTTP-сервером:.
        /// </summary>
        internal static string SvkHTTPConnCheckingText {
            get {
                return ResourceManager.GetString("SvkHTTPConnCheckingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка соединения с очередью WMQ.
        /// </summary>
        internal static string SvkMQConnCheckingCaption {
            get {
                return ResourceManager.GetString("SvkMQConnCheckingCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проверка связи с Менеджером очередей:.
        /// </summary>
        internal static string SvkMQConnCheckingText {
            get {
                return ResourceManager.GetString("SvkMQConnCheckingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Глубина очереди.
        /// </summary>
        internal static string SvkQueueDepth {
            get {
                return ResourceManager.GetString("SvkQueueDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя менеджера очередей.
        /// </summary>
        internal static string SvkQueueManager {
            get {
                return ResourceManager.GetString("SvkQueueManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя очереди.
        /// </summary>
        internal static string SvkQueueName {
            get {
                return ResourceManager.GetString("SvkQueueName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HTTP-сервер не найден!.
        /// </summary>
        internal static string SvkServerNotFound {
            get {
                return ResourceManager.GetString("SvkServerNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  - попытка соединения с HTTP-сервером завершилась неудачей..
        /// </summary>
        internal static string SvkStatusAuthFailed {
            get {
                return ResourceManager.GetString("SvkStatusAuthFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Требуется указать имя пользователя, для подключения к HTTP-серверу.
        /// </summary>
        internal static string SvkStatusAuthRequired {
            get {
                return ResourceManager.GetString("SvkStatusAuthRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось установить связь с HTTP-сервером.
        /// </summary>
        internal static string SvkStatusConnectionFailed {
            get {
                return ResourceManager.GetString("SvkStatusConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  - неудачно.
        /// </summary>
        internal static string SvkStatusQueryExecutionFailed {
            get {
                return ResourceManager.GetString("SvkStatusQueryExecutionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение с HTTP-сервером успешно установлено.
        /// </summary>
        internal static string SvkStatusSuccess {
            get {
                return ResourceManager.GetString("SvkStatusSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное имя канала.
        /// </summary>
        internal static string SvkWrongChannel {
            get {
                return ResourceManager.GetString("SvkWrongChannel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное имя менеджера очередей МС.
        /// </summary>
        internal static string SvkWrongManager {
            get {
                return ResourceManager.GetString("SvkWrongManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное имя очереди МС.
        /// </summary>
        internal static string SvkWrongQueue {
            get {
                return ResourceManager.GetString("SvkWrongQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Превышено время соединения с Интернетом.
        /// </summary>
        internal static string TimeoutAmqp {
            get {
                return ResourceManager.GetString("TimeoutAmqp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аутентификация завершена.
        /// </summary>
        internal static string trnsAuthenticationEnd {
            get {
                return ResourceManager.GetString("trnsAuthenticationEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аутентификация..
        /// </summary>
        internal static string trnsAuthenticationStart {
            get {
                return ResourceManager.GetString("trnsAuthenticationStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка аутентификации, проверьте правильность логина и пароля доступа на сервере.
        /// </summary>
        internal static string trnsAuthFailedException {
            get {
                return ResourceManager.GetString("trnsAuthFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Потеряно соединение с сервером.
        /// </summary>
        internal static string trnsConnectionLostStatus {
            get {
                return ResourceManager.GetString("trnsConnectionLostStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение отклонено, возможно сервер не доступен или заданы неверные параметры подключения.
        /// </summary>
        internal static string trnsConnectionRefusedStatus {
            get {
                return ResourceManager.GetString("trnsConnectionRefusedStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пустое сообщение.
        /// </summary>
        internal static string trnsEmptyMessageException {
            get {
                return ResourceManager.GetString("trnsEmptyMessageException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обращения к HTTP-серверу.
        /// </summary>
        internal static string trnsHTTPRequestError {
            get {
                return ResourceManager.GetString("trnsHTTPRequestError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыта.
        /// </summary>
        internal static string trnsIsClosed {
            get {
                return ResourceManager.GetString("trnsIsClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыта.
        /// </summary>
        internal static string trnsIsOpened {
            get {
                return ResourceManager.GetString("trnsIsOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Принято подтверждений: {0}.
        /// </summary>
        internal static string trnsLogAccepted {
            get {
                return ResourceManager.GetString("trnsLogAccepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные: {0}.
        /// </summary>
        internal static string trnsLogData {
            get {
                return ResourceManager.GetString("trnsLogData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ошибка: {0} на номер {1}, произошла при исполнении {2}, в ОС за номером {3}, с подробным описанием {4}.
        /// </summary>
        internal static string trnsLogError {
            get {
                return ResourceManager.GetString("trnsLogError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получено пустое сообщение.
        /// </summary>
        internal static string trnsLogGotEmptyMessage {
            get {
                return ResourceManager.GetString("trnsLogGotEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аутентификация не требуется.
        /// </summary>
        internal static string trnsLogHTTPAuthNotNeeded {
            get {
                return ResourceManager.GetString("trnsLogHTTPAuthNotNeeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аутентификация успешна.
        /// </summary>
        internal static string trnsLogHTTPAuthSuccess {
            get {
                return ResourceManager.GetString("trnsLogHTTPAuthSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправка подтверждения транспортом.
        /// </summary>
        internal static string trnsLogSendNotificationCaption {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка отправки подтверждения - {0}.
        /// </summary>
        internal static string trnsLogSendNotificationError {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение успешно отправлено.
        /// </summary>
        internal static string trnsLogSendNotificationSuccess {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправлено: {0}.
        /// </summary>
        internal static string trnsLogSent {
            get {
                return ResourceManager.GetString("trnsLogSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сессия закрыта.
        /// </summary>
        internal static string trnsLogSessionClosed {
            get {
                return ResourceManager.GetString("trnsLogSessionClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сессия открыта.
        /// </summary>
        internal static string trnsLogSessionOpened {
            get {
                return ResourceManager.GetString("trnsLogSessionOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TELNET аутентификация успешна.
        /// </summary>
        internal static string trnsLogTelnetAuthSuccess {
            get {
                return ResourceManager.GetString("trnsLogTelnetAuthSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательская сессия №{0}, {1}.
        /// </summary>
        internal static string trnsLogUserSessionIs {
            get {
                return ResourceManager.GetString("trnsLogUserSessionIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользовательская сессия №{0} открыта.
        /// </summary>
        internal static string trnsLogUserSessionIsOpened {
            get {
                return ResourceManager.GetString("trnsLogUserSessionIsOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения к MQ - {0}.
        /// </summary>
        internal static string trnsMQNotConnectedException {
            get {
                return ResourceManager.GetString("trnsMQNotConnectedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Требуется ввести аутентификационные данные.
        /// </summary>
        internal static string trnsNetworkAuthentication {
            get {
                return ResourceManager.GetString("trnsNetworkAuthentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Почтовый ящик.
        /// </summary>
        internal static string trnsPrmMailName {
            get {
                return ResourceManager.GetString("trnsPrmMailName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение с запасным хостом {0}.
        /// </summary>
        internal static string trnsRedirectedAfterConnectionFailed {
            get {
                return ResourceManager.GetString("trnsRedirectedAfterConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрошенный ресурс был перемещен по новому URI, соединение со страницей переадресации {0}.
        /// </summary>
        internal static string trnsRedirectedAfterHTTP301 {
            get {
                return ResourceManager.GetString("trnsRedirectedAfterHTTP301", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение с основным хостом {0}.
        /// </summary>
        internal static string trnsRedirectedToMainHostAfterAttemptsOuts {
            get {
                return ResourceManager.GetString("trnsRedirectedToMainHostAfterAttemptsOuts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка аутентификации, проверьте правильность логина и пароля доступа на сервере.
        /// </summary>
        internal static string trnsTelnetAuthFailedException {
            get {
                return ResourceManager.GetString("trnsTelnetAuthFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Истекло время ожидания выполнения операции по Telnet-протоколу.
        /// </summary>
        internal static string trnsTelnetOperationTimeout {
            get {
                return ResourceManager.GetString("trnsTelnetOperationTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный пользователь.
        /// </summary>
        internal static string trnsUnknownUserException {
            get {
                return ResourceManager.GetString("trnsUnknownUserException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка соединения с URI - {0}.
        /// </summary>
        internal static string trnsUriConnectionErrorException {
            get {
                return ResourceManager.GetString("trnsUriConnectionErrorException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подключения к WMQ - {0}.
        /// </summary>
        internal static string trnsWMQNotConnectedException {
            get {
                return ResourceManager.GetString("trnsWMQNotConnectedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный HTTP-адрес.
        /// </summary>
        internal static string trnsWrongHTTPAddressException {
            get {
                return ResourceManager.GetString("trnsWrongHTTPAddressException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверно задан URI: {0}.
        /// </summary>
        internal static string trnsWrongUriUsageException {
            get {
                return ResourceManager.GetString("trnsWrongUriUsageException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверные параметры подключения к WMQ: {0} - {1}.
        /// </summary>
        internal static string trnsWrongWMQParamsException {
            get {
                return ResourceManager.GetString("trnsWrongWMQParamsException", resourceCulture);
            }
        }
    }
}
