namespace obveza.Logs
{
    /// <summary>
    /// Тип записи протокола. Error, Warning, Info и Trace - сами значения (LogRecord.Translate,
    /// индекс картинки в списке); остальные имена - написания из других частей, синонимы этих четырех.
    /// </summary>
    public enum LogMsgTypes
    {
        Error = 0,
        Warning = 1,
        Info = 2,
        Trace = 3,

        err = Error, error = Error, fault = Error, msgError = Error, KLM_Error = Error,
        TYPE_ERROR = Error, LOG_MSG_TYPE_ERR = Error, LOGMSG_ERROR = Error, LOGMSG_FATAL = Error,

        warning = Warning,

        info = Info, Information = Info, msgInformation = Info, msgEvent = Info, Event = Info,
        Success = Info, TYPE_LOG = Info, Subscribe = Info, Notice = Info,

        trace = Trace, debug = Trace, Debug = Trace, Details = Trace, Verbose = Trace,
        LOG_MSG_TYPE_DBG = Trace, LOG_MSG_TYPE_TRACE = Trace, TYPE_ERROR_MORE = Trace,
        TYPE_LOG_MORE = Trace, Вызов = Trace, Трассировка = Trace,
    }
}
