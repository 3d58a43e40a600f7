/*
 * A nestable history scope. Constructing a level registers it with FlightRecorder, which returns
 * the enclosing level, and the nesting depth follows from that owner. Messages and child levels go
 * into a fixed-size RoundedList, so only the newest entries survive. Reports are built by walking
 * levels depth-first through addTo. forget unregisters the level and marks it cleared, so it drops
 * out of later reports. DoAction runs a callback and then forgets the level.
 */
using System;
using System.Collections.Generic;
using uarm.Common;

namespace uarm.Common.Tools
{
    public class HistoryLevel : AHistoryItem
    {
        public override string ThreadId { get { return ThreadIdValue; } }
        /// <summary>Изначальный текст события</summary>
        public override string Text { get { return Title; } }
        /// <summary>Текст события с отступом</summary>
        public override string IndentedText { get { return Indent + " " + this.Title; } }
        /// <summary>Отступ события, для визуализации уровня вложенности</summary>
        public string Indent { get { return new string(' ', LevelNumber * 3); } }

        public static List<AHistoryItem> report(string threadId = null)
        {
            return FlightRecorder.report(threadId);
        }

        /// <summary>
        /// Получить результат последней записи
        /// </summary>
        /// <returns>null либо сообщение последней записи</returns>
        public static string getLastMessage()
        {
            return FlightRecorder.getLastMessage();
        }

        /// <summary>
        /// Capacity comes from FlightRecorder.HISTORY_LEVEL_SIZE. Once the list is full, each new
        /// step or child overwrites the oldest one.
        /// </summary>
        internal RoundedList<AHistoryItem> Steps = new RoundedList<AHistoryItem>(FlightRecorder.HISTORY_LEVEL_SIZE);
        public HistoryLevel(string level_title, IHistoryThreadInfo historyThreadInfo)
        {
            this.HistoryThreadInfo = historyThreadInfo;
            this.InitHistoryLevel(level_title, this.HistoryThreadInfo.Id);
        }

        /// <summary>
        /// Without thread info the id is the managed thread id, and ToString and itemHeader print
        /// nothing in the id column.
        /// </summary>
        public HistoryLevel(string level_title) 
        {
            this.InitHistoryLevel(level_title, System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
        }

        private void InitHistoryLevel(string level_title, string threadId)
        {
            this.Title = level_title;
            this.ThreadIdValue = threadId;
            this.OwnerLevel = FlightRecorder.addLevel(this);
            // A level with no owner gets depth 0; any other level gets one more than its owner's
            // depth.
            this.LevelNumber = (this.OwnerLevel == null ? -1 : this.OwnerLevel.LevelNumber) + 1;
        }

        internal void addLevel(HistoryLevel new_level)
        {
            Steps.add(new_level);
        }

        internal override void addTo(List<AHistoryItem> list)
        {
            // A cleared level contributes neither itself nor its steps, so a forgotten subtree
            // vanishes from reports.
            if (Cleared)
                return;
            list.Add(this);
            Steps.copyToList((item) => item.addTo(list));
        }

        private string ThreadIdValue;
        private int LevelNumber;
        private bool Cleared = false;
        /// <summary>
        /// Запустить лямбда-выражение, описанное как действие
        /// </summary>
        /// <param name="action"></param>
        public void DoAction(Action<HistoryLevel> action)
        {
            // Forgetting happens only after the action returns; an exception from the action
            // propagates before forget is reached.
            action(this);
            forget();
        }
        /// <summary>
        /// Записать строку в историю
        /// </summary>
        public void record(string step_title)
        {
            HistoryItem item = new HistoryItem(step_title, this);
            Steps.add(item);
        }
        /// <summary>
        /// Забыть эту историю
        /// </summary>
        /// <remarks>Вызывать обязательно, если действие завершено</remarks>
        public void forget()
        {
            FlightRecorder.removeLevel(this);
            this.Steps.clean();
            this.Cleared = true;
        }
                
        public override string ToString()
        {
            return
                String.Format("{0}.{1:D3} | {2} |",
                   Timestamp, Timestamp.Millisecond,
                   this.HistoryThreadInfo == null ? null : (this.HistoryThreadInfo.ProcessingInfoId ?? this.HistoryThreadInfo.Id))
                   + this.Indent + " --- " + this.Title + " ---";
        }
        
        public string itemHeader()
        {
            return ((this.HistoryThreadInfo == null ? null : (this.HistoryThreadInfo.ProcessingInfoId ?? this.HistoryThreadInfo.Id))) +
                " |" + this.Indent;
        }

        private readonly IHistoryThreadInfo HistoryThreadInfo;
        private string Title;
    }
}
