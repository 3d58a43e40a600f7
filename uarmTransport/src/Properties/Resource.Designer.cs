namespace uarm.Transport.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурсов .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("uarm.Transport.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Аутентификация не удалась: {0}.
        /// </summary>
        internal static string trnsAuthFailedException {
            get {
                return ResourceManager.GetString("trnsAuthFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение потеряно {0}..
        /// </summary>
        internal static string trnsConnectionLostStatus {
            get {
                return ResourceManager.GetString("trnsConnectionLostStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение отклонено {0}..
        /// </summary>
        internal static string trnsConnectionRefusedStatus {
            get {
                return ResourceManager.GetString("trnsConnectionRefusedStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получено пустое сообщение!.
        /// </summary>
        internal static string trnsEmptyMessageException {
            get {
                return ResourceManager.GetString("trnsEmptyMessageException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}; Код ответа HTTP: {1} ({2}); Ошибка: {3}.
        /// </summary>
        internal static string trnsHTTPRequestError {
            get {
                return ResourceManager.GetString("trnsHTTPRequestError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыт.
        /// </summary>
        internal static string trnsIsClosed {
            get {
                return ResourceManager.GetString("trnsIsClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыт.
        /// </summary>
        internal static string trnsIsOpened {
            get {
                return ResourceManager.GetString("trnsIsOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В gate принято пообъектное сообщение с ИД: {1}; Количество объектов: {2}; Часть {3} из {4} (ИД родителя {5}); Имя файла: {0}.
        /// </summary>
        internal static string trnsLogAccepted {
            get {
                return ResourceManager.GetString("trnsLogAccepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Data: {0}.
        /// </summary>
        internal static string trnsLogData {
            get {
                return ResourceManager.GetString("trnsLogData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные ошибки: &gt;{0}&lt; Тип: [{1}].
        /// </summary>
        internal static string trnsLogError {
            get {
                return ResourceManager.GetString("trnsLogError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Надо оставить пустое сообщение в соответствии со сломанным освещением по 35б.
        /// </summary>
        internal static string trnsLogGotEmptyMessage {
            get {
                return ResourceManager.GetString("trnsLogGotEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HTTP аутентификация не требуется..
        /// </summary>
        internal static string trnsLogHTTPAuthNotNeeded {
            get {
                return ResourceManager.GetString("trnsLogHTTPAuthNotNeeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HTTP аутентификация проведена.
        /// </summary>
        internal static string trnsLogHTTPAuthSuccess {
            get {
                return ResourceManager.GetString("trnsLogHTTPAuthSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправка сообщения об ошибке.
        /// </summary>
        internal static string trnsLogSendNotificationCaption {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось отправить сообщение об ошибке.
        /// </summary>
        internal static string trnsLogSendNotificationError {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сообщение об ошибке отправлено..
        /// </summary>
        internal static string trnsLogSendNotificationSuccess {
            get {
                return ResourceManager.GetString("trnsLogSendNotificationSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отправлено файла или объекта/части  с ИД: {1}; Количество объектов: {2}; Часть {3} из {4} (ИД родителя {5}); Имя файла: {0}.
        /// </summary>
        internal static string trnsLogSent {
            get {
                return ResourceManager.GetString("trnsLogSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сессия закрыта.
        /// </summary>
        internal static string trnsLogSessionClosed {
            get {
                return ResourceManager.GetString("trnsLogSessionClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сессия открыта.
        /// </summary>
        internal static string trnsLogSessionOpened {
            get {
                return ResourceManager.GetString("trnsLogSessionOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Telnet аутентификация проведена.
        /// </summary>
        internal static string trnsLogTelnetAuthSuccess {
            get {
                return ResourceManager.GetString("trnsLogTelnetAuthSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь сессии: &gt;{0}&lt;  | Аргумент пользователя сессии: &gt;{1}&lt;.
        /// </summary>
        internal static string trnsLogUserSessionIs {
            get {
                return ResourceManager.GetString("trnsLogUserSessionIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не подключённых к MQ&apos;ам.
        /// </summary>
        internal static string trnsMQNotConnectedException {
            get {
                return ResourceManager.GetString("trnsMQNotConnectedException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на UARM.
        /// </summary>
        internal static string trnsPrmMailName {
            get {
                return ResourceManager.GetString("trnsPrmMailName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Telnet-аутентификация не удалась: {0}.
        /// </summary>
        internal static string trnsTelnetAuthFailedException {
            get {
                return ResourceManager.GetString("trnsTelnetAuthFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут операции НЕ ПОДКЛЮЧЕН кMQ-серверу.
        /// </summary>
        internal static string trnsTelnetOperationTimeout {
            get {
                return ResourceManager.GetString("trnsTelnetOperationTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь не распознан: {0}.
        /// </summary>
        internal static string trnsUnknownUserException {
            get {
                return ResourceManager.GetString("trnsUnknownUserException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение не удалось: {0}.
        /// </summary>
        internal static string trnsUriConnectionErrorException {
            get {
                return ResourceManager.GetString("trnsUriConnectionErrorException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не подключён к MQ-серверу.
        /// </summary>
        internal static string trnsWMQNotConnectedException {
            get {
                return ResourceManager.GetString("trnsWMQNotConnectedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный HTTP-адрес ({0}) неверен.
        /// </summary>
        internal static string trnsWrongHTTPAddressException {
            get {
                return ResourceManager.GetString("trnsWrongHTTPAddressException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный URL ({0}) не соответсвует способу физического обмена(в строке не указывается способ получения/передачи): (SMTP): адрес получателя. (SvkMQ): [MQdomain]:НазваниеMQадресата:НазваниеМестногоСервераMQ. (SvkHTTP): адрес получателя (например, С8ES).
        /// </summary>
        internal static string trnsWrongUriUsageException {
            get {
                return ResourceManager.GetString("trnsWrongUriUsageException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверные параметры подключения.
        /// </summary>
        internal static string trnsWrongWMQParamsException {
            get {
                return ResourceManager.GetString("trnsWrongWMQParamsException", resourceCulture);
            }
        }
    }
}
