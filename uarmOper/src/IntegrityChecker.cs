using System;

using obveza.Logs;

using uarm.Cfg;
using static uarm.Cfg.UarmCfg;
using uarm.Common.Tools;
using uarm.Gate;
using uarm.Usr;

namespace uarm.Oper
{
    /// <summary>
    /// Исключение проверки целостности
    /// </summary>
    [Serializable]
    public sealed class IntegrityCheckerException : Exception
    {
        /// <summary>
        /// Конструктор исключения
        /// </summary>
        /// <param name="message">Сообщение</param>
        public IntegrityCheckerException(string message) : base(message) { }

        /// <summary>
        /// Конструктор исключения
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <param name="inner_exception">Внутреннее исключение</param>
        public IntegrityCheckerException(string message, Exception inner_exception) : base(message, inner_exception) { }

        /// <summary>
        /// Конструктор исключения
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        private IntegrityCheckerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Результат проверки целостности
    /// </summary>
    public class IntegrityCheckingResult
    {
        /// <summary>
        /// Код диагностики
        /// </summary>
        public Ed997Enveloper.EventCode EventCode { get; private set; }

        /// <summary>
        /// Сообщение о результате проверки
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Признак успешной проверки
        /// </summary>
        public bool Successfully { get => EventCode == Ed997Enveloper.EventCode.Success; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="event_code">Код диагностики</param>
        /// <param name="message">Сообщение о результате проверки</param>
        public IntegrityCheckingResult(Ed997Enveloper.EventCode event_code, string message = null)
        {
            EventCode = event_code;

            Message = message;
        }
    }

    /// <summary>
    /// Проверка целостности
    /// </summary>
    public class IntegrityChecker
    {
        /// <summary>
        /// Проверить целостность
        /// </summary>
        /// <returns>Результат проверки целостности</returns>
        public IntegrityCheckingResult checkCommonIntegrity()
        {
            // event_code and process are reassigned before each stage, so when a stage throws, the
            // catch reports the code and process of the stage that failed. Keep each pair ahead of
            // its check when adding or reordering stages.
            var event_code = Ed997Enveloper.EventCode.BadUserDefinitions; // Признак проверяемого объекта
            var process = "Проверка целостности учётных записей"; // Признак процесса проверки
            try
            {
                // Учётные записи
                if (checkUsers())
                    ObvezaLog.Print(LogMsgTypes.Success, process, "Целостность учётных записей не нарушена");
                else
                    throw new IntegrityCheckerException("Нарушение целостности списка зарегистрированных пользователей");
                // Reached only when the user check passed; a failed user check throws above and
                // leaves BadUserDefinitions in place.
                event_code = Ed997Enveloper.EventCode.BadConfig; // Признак проверяемого объекта
                process = "Проверка целостности конфигурации"; // Признак процесса проверки
                // Конфигурация
                checkConfig();
                ObvezaLog.Print(LogMsgTypes.Success, process, "Целостность конфигурации не нарушена");

                // The log check writes no success line here; any failure it raises is still
                // reported under BadPvo by the catch below.
                event_code = Ed997Enveloper.EventCode.BadPvo; // Признак проверяемого объекта
                process = "Проверка целостности ПВО"; // Признак процесса проверки
                // Протоколы
                checkLogs();

                event_code = Ed997Enveloper.EventCode.BadSoftware; // Признак проверяемого объекта
                process = "Проверка целостности ПО"; // Признак процесса проверки
                // Исполняемые файлы
                checkSoftware();
                ObvezaLog.Print(LogMsgTypes.Success, process, "Целостность ПО не нарушена");

                // Success only when all four stages ran without an exception, in the order users,
                // configuration, logs, software.
                return new IntegrityCheckingResult(Ed997Enveloper.EventCode.Success);
            }
            catch (Exception exc)
            {
                // Any exception from any stage, not only IntegrityCheckerException, becomes a
                // failed result carrying the current stage code, so this method itself does not
                // throw from a stage failure.
                ObvezaLog.Print(LogMsgTypes.Error, process, exc.Message);
                return new IntegrityCheckingResult(event_code, exc.Message);
            }
        }

        /// <summary>
        /// Отправить ED997 по несанкционированным изменениям
        /// </summary>
        /// <param name="integrity_checking_result">Результат проверки целостности</param>
        public void sendEd997(IntegrityCheckingResult integrity_checking_result)
        {
            // Every failure, including the missing-gate case, is logged and rethrown wrapped in
            // IntegrityCheckerException, so callers see one exception type.
            try
            {
                // Активная точка
                var gate_parameters = findActiveGate();
                // Null means no point is both active and has its send side active, so ED997 has no
                // route.
                if (gate_parameters == null)
                    throw new IntegrityCheckerException("Не найдена точка для отправки ED997");

                // Sent for successful checks too; the event code tells the receiver the outcome.
                sendEd997ToGate(gate_parameters, integrity_checking_result.EventCode);
            }
            catch (Exception exc)
            {
                ObvezaLog.Print(LogMsgTypes.Error, "Отправка ED997", exc.Message);
                throw new IntegrityCheckerException("Ошибка отправки ED997", exc);
            }
        }

        /// <summary>
        /// Отправить ED997
        /// </summary>
        /// <param name="gate_parameters">Параметры точки</param>
        /// <param name="event_code">Код диагностики</param>
        protected virtual void sendEd997ToGate(GatePrm gate_parameters, Ed997Enveloper.EventCode event_code)
        {
            // Конверт
            var enveloper = new Ed997Enveloper(event_code);
            // Отправить
            new EdXmlSender(gate_parameters).sendXml(enveloper);
        }

        /// <summary>
        /// Найти активную точку
        /// </summary>
        /// <returns>Параметры точки</returns>
        private GatePrm findActiveGate()
        {
            // Returns the first match in list order; later matching points are never used.
            foreach (GatePrm gate_parameters in UarmCfg.GatePrmList)
                if (gate_parameters.active && gate_parameters.pointInterface.SndActive)
                    return gate_parameters;
            return null;
        }

        /// <summary>
        /// Проверить список пользователей
        /// </summary>
        /// <returns>Признак корректности списка пользователей</returns>
        protected virtual bool checkUsers()
        {
            // The list is intact only when the check returns no entries.
            return uarmUsr.checkUserIntegrity().Count == 0;
        }

        /// <summary>
        /// Проверить конфигурацию
        /// </summary>
        protected virtual void checkConfig()
        {
            // Returns nothing; a violation has to surface as an exception for checkCommonIntegrity
            // to record BadConfig.
            UarmCfg.CheckHashCfg();
        }

        /// <summary>
        /// Проверить протоколы
        /// </summary>
        protected virtual void checkLogs()
        {
            (ObvezaLog.MainLogsDirectory as HashedMainLogsDirectory).checkHashAllLogs();
        }

        /// <summary>
        /// Проверить ПО
        /// </summary>
        protected virtual void checkSoftware()
        {
            // Like the other void checks, reports failure only by throwing.
            SoftwareCheck.Check(false);
        }
    }
}
