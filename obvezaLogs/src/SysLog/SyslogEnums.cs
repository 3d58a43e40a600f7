namespace obveza.Logs.SysLog
{
    /// <summary>
    /// Источник сообщения (FACILITY, RFC 5424).
    /// </summary>
    public enum Facility
    {
        KernelMessages = 0,
        UserLevelMessages = 1,
        MailSystem = 2,
        SystemDaemons = 3,
        SecurityOrAuthorizationMessages1 = 4,
        InternalSyslogdMessages = 5,
        LinePrinterSubsystem = 6,
        NetworkNewsSubsystem = 7,
        UucpSubsystem = 8,
        ClockDaemon1 = 9,
        SecurityOrAuthorizationMessages2 = 10,
        FtpDaemon = 11,
        NtpSubsystem = 12,
        LogAudit = 13,
        LogAlert = 14,
        ClockDaemon2 = 15,
        LocalUse0 = 16,
        LocalUse1 = 17,
        LocalUse2 = 18,
        LocalUse3 = 19,
        LocalUse4 = 20,
        LocalUse5 = 21,
        LocalUse6 = 22,
        LocalUse7 = 23,
    }

    /// <summary>
    /// Критичность сообщения (SEVERITY, RFC 5424).
    /// </summary>
    public enum Severity
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Informational = 6,
        Debug = 7,
    }

    /// <summary>
    /// Транспорт отправки сообщений (SyslogSender).
    /// </summary>
    public enum SysLogSettingsTransport { UDP, TCP, TCP_OctetCounting }

    /// <summary>
    /// Транспорт отправки сообщений (SysLogSettings, SysLogQueue).
    /// </summary>
    public enum SysLogTransport { TCP, UDP }

    /// <summary>
    /// Формат сообщений.
    /// </summary>
    public enum SysLogSettingsType { RFC5424 }
}

namespace obveza.Logs.SysLog.Transport
{
    /// <summary>
    /// Способ разделения сообщений в потоке TCP (RFC 6587): с префиксом длины или с завершающим символом.
    /// </summary>
    public enum MessageTransfer { OctetCounting, NonTransparentFraming }
}
