/*
 * Holds the exchange points of the application in a static list and drives them all together. Init
 * creates a ProcessingPoint for each active configuration entry, shows and logs a failure for one
 * point, and continues with the rest. Start and Restart refuse to run unless at least one point
 * created a handler. Done and bindGates go through every point in the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using obveza.Logs;

using uarm.Cfg;
using uarm.Common.Tools;
using uarm.Common.UI;


namespace uarm.Gate.SAX
{
    /// <summary>
    /// Обработчик работы приложения
    /// Содержит механизмы запуска, реинициализации, останова всех ОТ.
    /// </summary>
    public static class UarmGate
    {
        // точки обмена
        static readonly List<ProcessingPoint> ProcessingPoints = new List<ProcessingPoint>();

        // Признак того, что инициализация шлюза выполнена
        static bool isInit = false;

        /// <summary>
        /// Инициализация обработчиков
        /// </summary>
        /// <param name="oper_form">Форма для всплывающих сообщений</param>
        /// <returns>Признак прохождения инициализации</returns>
        public static bool Init(Form oper_form)
        {
            // The outer handler catches errors outside the per-point handling, such as reading the
            // configuration list, and then returns false.
            try
            {
                var gateParameterList = UarmCfg.GatePrmList;

                // обработка параметров приложения
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", @"Инициализация. Начало.");

                // проверка на активность точек обмена
                foreach (UarmCfg.GatePrm gateParameters in gateParameterList)
                {
                    new HistoryLevel("Инициализация очки обмена " + gateParameters.Name)
                    .DoAction(_ =>
                    {
                        if (gateParameters.active)
                        {
                            try
                            {
                                // The point is added to the list even when it created no handler,
                                // so later calls still start and stop it.
                                ProcessingPoint pp = new(gateParameters);

                                ProcessingPoints.Add(pp);

                                // One point with a handler is enough to set isInit; it is never
                                // reset here.
                                if (pp.IsInited)
                                    isInit = true;
                            }
                            catch (Exception ex)
                            {
                                // A failing point is shown to the operator and its history is
                                // logged, and the loop goes on with the next entry.
                                new ErrorBox(LogMsgTypes.TYPE_ERROR
                                    , "Инициализация точки обмена " + gateParameters.Name + ". " + HistoryLevel.getLastMessage()
                                    , ex.Message).Show(oper_form, true);

                                logHistory(gateParameters.Name);
                            }
                        }
                        else ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", "Точка " + gateParameters.Name + " неактивна.");
                    });
                }
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", @"Инициализация. Завершение.");
                // Returns true even if every point failed; in that case isInit stays false, and
                // Start and Restart refuse to run.
                return true;
            }
            catch (Exception ex)
            {
                new ErrorBox(LogMsgTypes.TYPE_ERROR, "Инициализация обработчиков", ex.Message).Show(oper_form, true);
                return false;
            }
        }

        private static void logHistory(string action)
        {
            ObvezaLog.Print(LogMsgTypes.TYPE_LOG, action, @" --- Отчет об ошибке ---");

            // Without an id the report covers the whole recorded history, written with
            // indentation.
            var hl = HistoryLevel.report();
            foreach (var item in hl)
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, action, item.IndentedText);

            ObvezaLog.Print(LogMsgTypes.TYPE_LOG, action, @" -----------------------");
        }

        /// <summary>
        /// Запуск обработчиков
        /// </summary>
        /// <param name="oper_form">Форма для всплывающих сообщений</param>
        /// <returns>Признак прохождения запуска</returns>
        public static bool Start(Form oper_form)
        {
            // Without a point that created a handler, nothing is started and false is returned.
            if (!isInit)
            {
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", "Не выполнена инициализация.");
                return false;
            }

            foreach (var point in ProcessingPoints)
            {
                try
                {
                    // Each point has its own try block, so one point failing to start does not
                    // keep the others from starting.
                    point.start();
                }
                catch (Exception ex)
                {
                    new ErrorBox(LogMsgTypes.TYPE_ERROR,
                        "Запуск точки обмена " + point.ParametersName + ". " + HistoryLevel.getLastMessage(),
                        ex.Message).Show(oper_form, true);
                    logHistory(point.ParametersName);
                }
            }

            return true;
        }

        /// <summary>
        /// Перезапуск обработчиков
        /// </summary>
        /// <returns>Признак прохождения перезапуска</returns>        
        public static bool Restart()
        {
            // Restart has no per-point handler, so an exception from one point ends the loop, and
            // the points after it are not restarted.
            if (!isInit)
            {
                ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", "Не выполнена инициализация.");
                return false;
            }

            ObvezaLog.Print(LogMsgTypes.TYPE_LOG, "Шлюз.", "Оператор вызвал перезапуск обработчиков всех точек обмена.");

            // рестарт каждой точки обмена
            foreach (var point in ProcessingPoints)
                point.restart();

            return true;
        }

        /// <summary>
        /// Останов обработчиков
        /// </summary>  
        public static void Done()
        {
            // Для каждой точки обмена
            try
            {
                // A single try block surrounds the loop, so an exception from one point skips done
                // for the points after it and is only logged.
                foreach (var point in ProcessingPoints)
                {
                    point.done();
                }
            }
            catch (Exception exc)
            {
                ObvezaLog.PrintArgs(LogMsgTypes.TYPE_ERROR,
                        "Шлюз",
                        "Ошибка останова '{0}'",
                        exc.ToString());
            }
        }

        /// <summary>
        /// Доступ к обработчикам для назначения индикаторов
        /// </summary>
        /// <param name="gate_binder"></param>
        public static void bindGates(ProcessingPoint.GateBinder gate_binder)
        {
            // Passes the binder to each point, which calls it for each of its handlers.
            foreach (var point in ProcessingPoints)
                point.bindGates(gate_binder);
        }
    }
}
