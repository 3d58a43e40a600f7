/*
 * Defines shared transport data types. They are send results (a base with Id, Processed and Msg,
 * subclasses per transport, and an SVK result that adds size and time statistics), SourceItem for
 * a received or listed message, and SvkConfig. SvkConfig holds the SVK settings for MQ and HTTP
 * connections, builds svk-mq and svk-http address strings from them, and keeps its decoded
 * password views out of saving and loading.
 */
using System;
using System.Text;
using System.IO;
using System.Timers;
using obveza.Logs;
using c = obveza.Transport.Properties.Resources;

namespace obveza.Transport
{
    public abstract class ASendResult
    {
        public string Id { get; set; }
        public bool Processed { get; set; }
        public string Msg { get; set; }
        /// <summary>
        /// The base returns null; SvkSendResult is the only subclass here that overrides it.
        /// </summary>
        public virtual string getStatistics() { return null; }
        public virtual string getIdLogString()
        {
            // Yields e.g. " ID = <abc>" with a leading space so it can be appended straight to a
            // log line, or "" when Id is null.
            if (Id != null)
            {
                return " ID = <" + Id + ">";
            }
            return "";
        }

    }

    /// <summary>
    /// Результат операции над файлами - загрузки (размещения) в источник
    /// </summary>
    public class FileSendResult : ASendResult { }
    /// <summary>
    /// Результат операции мг клиентом- загрузки (размещения) в источник
    /// </summary>
    public class ClientMqSendResult : ASendResult { }
    /// <summary>
    /// Результат операции AMQP протоколом- загрузки (размещения) в источник
    /// </summary>
    public class AmqpSendResult : ASendResult { }
    /// <summary>
    /// Результат операции взаимодействия с Сетью Взаимодействия КЕДР - загрузки (размещения) в источник
    /// </summary>
    public class SvkSendResult : ASendResult
    {
        public int Length { get; set; }
        public TimeSpan TimeOfOperation { get; set; }

        public override string getStatistics()
        {
            return string.Format("Размер {0}. Время {1}. Скорость {2}.", Length, TimeOfOperation, calcSpeed());
        }

        protected string calcSpeed()
        {
            // Length is in bytes, e.g. 2048 bytes over 0.5 s gives 2048/1024/0.5 = "4.000 КБ/с". A
            // zero duration returns "?" instead of dividing by zero.
            if (TimeOfOperation.TotalSeconds != 0)
            {
                return string.Format("{0:F3} КБ/с", Length / 1024.0 / TimeOfOperation.TotalSeconds);
            }
            else
                return "?";
        }
    }

    /// <summary>
    /// Класс элементов коллекции, содержащей результат операции GetList
    /// </summary>
    public class SourceItem
    {
        /// <summary>
        /// Идентификатор формата типа почтовый документ
        /// </summary>
        public const string INFO_FORMAT = "INFO";
        /// <summary>
        /// Формат сообщения
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Содержимое сообщения
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// Имя файла исходного документа
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// Объект кода конструктора
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// Создает экземпляр класса SourceItem
        /// </summary>
        public SourceItem() { }

        /// <summary>
        /// Создает экземпляр класса SourceItem
        /// </summary>
        public SourceItem(byte[] id, string format, object item_object)
        {
            // Null id throws in IdFromBytes, because foreach over null fails.
            Id = IdFromBytes(id);
            Format = format;
            Object = item_object;
        }

        /// <summary>
        /// Создает экземпляр класса SourceItem
        /// </summary>
        public SourceItem(FileInfo fi)
        {
            // A file name starting with "z" or "Z" is tagged ZXMLEPD, any other XMLEPD, e.g.
            // "Zdoc.xml" gives ZXMLEPD. Id and Filename are both the bare name without the
            // directory.
            Format = fi.Name.ToLower().StartsWith("z") ? "ZXMLEPD" : "XMLEPD";
            Id = Filename = fi.Name;
            Object = fi;
        }

        private static string IdFromBytes(byte[] id)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in id)
            {
                // Two upper-case hex digits per byte, e.g. {0x0A, 0xFF} gives "0AFF"; an empty
                // array gives "".
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Конфигурация для взаимодействия с Сетью Взаимодействия КЕДР
    /// </summary>
    public class SvkConfig : obveza.Tools.ConfigSection
    {
        /// <summary>
        /// The same prefix that NetworkAuthenticationConfig returns.
        /// </summary>
        public const string subSectionPrefix = "svk-";

        protected override string getSubSectionPrefix()
        {
            return subSectionPrefix;
        }

        /// <summary>
        /// Each SvkConfig gets its own authentication settings object; the field is readonly, so
        /// the instance can be changed but not replaced.
        /// </summary>
        public readonly NetworkAuthenticationConfig NetworkAuthenticationParameters = new NetworkAuthenticationConfig();

        [ConfigValMaxLength(ConfigValMaxLengthAttribute.HTTP_ADDR_LENGTH)]
        public Protocol Protocol { get; set; }
        public string Interval { get; set; }        
        public int SendCountCycle { get; set; }
        public bool StopSendOnError { get; set; }
        public int Attempt { get; set; }
        /// <summary>
        /// In seconds; AWebRequestMaker multiplies it by 1000 for the request timeout.
        /// </summary>
        public int TimeOut { get; set; }
        public bool ReceiptByPiece { get; set; }
        public string FormatMarker { get; set; }
        public string ReservedHosts { get; set; }

        public string Server { get; set; }        
        public string Port { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.MQ_CHANNEL_LENGTH)]
        public string Channel { get; set; }        
        public string Manager { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.MQ_ADDR_LENGTH)]
        public string QueueTo { get; set; }
        public string ManagerReply { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.MQ_ADDR_LENGTH)]
        public string QueueReply { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.MQ_ADDR_LENGTH)]
        public string QueueFrom { get; set; }
        public bool RequestCOATickets { get; set; }
        public bool RequestCODTickets { get; set; }
        
        #region Параметры HTTP подключения

        public bool UseAppAuth { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.HTTP_ADDR_LENGTH)]
        public string httpServerTo { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.HTTP_ADDR_LENGTH)]
        public string httpServerFrom { get; set; }
        [ConfigValMaxLength(ConfigValMaxLengthAttribute.HTTP_ADDR_LENGTH)]
        public string httpServer { get; set; }

        /// <summary>
        /// Признак разделения сообщений по частям
        /// </summary>
        public bool Segmentation { get; set; }
        /// <summary>
        /// Размер сообщений по частям
        /// </summary>
        public string SegmentSize { get; set; }
        /// <summary>
        /// Имя пользователя для подключения к почтовому серверу
        /// </summary>
        public string AppUser { get; set; }
        public string appPsw { get; set; }
        public string DecodedAppPsw
        {
            get { return DecodePass(appPsw); }
            set { appPsw = EncodePass(value); }
        }

        /// <summary>
        /// Использовать прокси-сервер
        /// </summary>
        public bool ProxyUse { get; set; }
        /// <summary>
        /// Использовать системные настройки прокси-сервера
        /// </summary>
        public bool ProxyDefault { get; set; }
        /// <summary>
        /// Адрес сервера
        /// </summary>
        public string ProxyAddr { get; set; }
        /// <summary>
        /// Порт сервера
        /// </summary>
        public string ProxyPort { get; set; }
        /// <summary>
        /// Пользователь для подключения
        /// </summary>
        public string ProxyUser { get; set; }
        public string proxyPsw { get; set; }
        /// <summary>
        /// Read by AWebRequestMaker when it builds explicit proxy credentials.
        /// </summary>
        public string DecodedProxyPsw
        {
            get { return DecodePass(proxyPsw); }
            set { proxyPsw = EncodePass(value); }
        }
        public string ProxyDomain { get; set; }
        #endregion

        #region Properties

        public string mqAdrTo()
        {
            return string.Format("svk-mq://{0}:{1}/{2}/{3}/{4}/{5}/{6}", Server, Port, Channel, Manager, QueueTo, ManagerReply, QueueReply);
        }

        public string mqAdrFrom()
        {
            // Same form with five segments and no reply manager or queue.
            return string.Format("svk-mq://{0}:{1}/{2}/{3}/{4}", Server, Port, Channel, Manager, QueueFrom);
        }

        public string httpAdrTo()
        {
            return "svk-http://" + httpServerTo;
        }

        public string httpAdrFrom()
        {
            return "svk-http://" + httpServerFrom;
        }
        #endregion

        #region Save/Load Configuration

        protected override void savePropertyValue(obveza.Tools.CfgData cfg_data, System.Reflection.PropertyInfo fi, string section_name)
        {
            if (!isDecodedPasswordProperty(fi))
            {
                base.savePropertyValue(cfg_data, fi, section_name);
            }
        }

        protected override void loadPropertyValue(obveza.Tools.CfgData cfg_data, System.Reflection.PropertyInfo fi, string section_name)
        {
            if (!isDecodedPasswordProperty(fi))
            {
                base.loadPropertyValue(cfg_data, fi, section_name);
                // After the base load, an empty httpServerTo or httpServerFrom is filled from an
                // alternative key built from the prefix, i.e. "svk-_httpAdrTo" or
                // "svk-_httpAdrFrom".
                if (fi.Name == "httpServerTo" && string.IsNullOrEmpty(httpServerTo))
                    httpServerTo = cfg_data.Get(section_name, getSubSectionPrefix() + "_httpAdrTo");
                if (fi.Name == "httpServerFrom" && string.IsNullOrEmpty(httpServerFrom))
                    httpServerFrom = cfg_data.Get(section_name, getSubSectionPrefix() + "_httpAdrFrom");
            }
        }

        private bool isDecodedPasswordProperty(System.Reflection.PropertyInfo fi)
        {
            // Both decoded views are excluded; only appPsw and proxyPsw, the encoded values, are
            // saved and loaded.
            return fi.Name == "DecodedAppPsw" || fi.Name == "DecodedProxyPsw";
        }

        #endregion
    }
}
