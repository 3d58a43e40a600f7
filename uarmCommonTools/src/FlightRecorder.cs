/*
 * Keeps execution history per thread as a tree of levels held by a HistoryThreadHeader, keyed by
 * thread id. addLevel and removeLevel open and close levels, and a thread's entry is dropped when
 * its top level closes. report flattens each thread's tree into a list and merges several lists by
 * timestamp. getLastMessage returns the calling thread's latest step text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace uarm.Common.Tools {
    /// <summary>
    /// История выполнения, собираемая по потокам
    /// </summary>
    static class FlightRecorder {

        public const int HISTORY_LEVEL_SIZE = 50;

        static readonly ConcurrentDictionary<string, HistoryThreadHeader> History = new ConcurrentDictionary<string, HistoryThreadHeader>();

        internal static HistoryLevel addLevel(HistoryLevel new_level) {
            // A new header is built on every call but is kept only when the thread has none yet.
            HistoryThreadHeader threadHeader = History.GetOrAdd(new_level.ThreadId, new HistoryThreadHeader());
            return threadHeader.addLevel(new_level);
        }

        internal static void removeLevel(HistoryLevel level_to_remove) {
            HistoryThreadHeader threadHeader;
            string threadId = level_to_remove.ThreadId;
            if (History.TryGetValue(threadId, out threadHeader)) {
                // The removed level's owner becomes current; removing the top level, which has no
                // owner, empties the header and drops the thread's entry.
                threadHeader.setCurrentLevel(level_to_remove.OwnerLevel);
                if (threadHeader.Empty) History.TryRemove(threadId, out threadHeader);
            }
        }

        public static string getLastMessage() {
            HistoryThreadHeader threadHeader;
            // Looks up the calling thread by its managed id in string form; a thread with nothing
            // recorded gets an empty string.
            if(History.TryGetValue(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(), out threadHeader)) {
               return threadHeader.getLastMessage();
            }
            return String.Empty;
        }

        /// <summary>
        /// Сбор отчета
        /// </summary>
        public static List<AHistoryItem> report(string threadId=null) {

            List<List<AHistoryItem>> history_handle = new List<List<AHistoryItem>>(History.Count);

            // Сортируем историю
            List<List<AHistoryItem>> timeMap = new List<List<AHistoryItem>>();
            int full_size = 0;

            // A null or empty threadId takes every thread; otherwise only headers whose current or
            // main level has that id.
            foreach (HistoryThreadHeader history_thread_header in string.IsNullOrEmpty(threadId) 
                ? History.Values 
                : from header in History.Values where header.threadId == threadId select header)
            {
                List<AHistoryItem> historyItemsList = history_thread_header.makeItemsList();
                // Threads without items are skipped, so the merge sees only non-empty lists.
                if(historyItemsList.Any()) {
                    timeMap.Add(historyItemsList);
                    history_handle.Add(historyItemsList);
                    full_size += historyItemsList.Count;
                }
            }

            List<AHistoryItem> result = new List<AHistoryItem>(full_size);
            int time_map_size = timeMap.Count;
            switch(time_map_size) {
                case 0:
                    // Записей не было
                    break;
                case 1:
                    // Всего одна нить - ничего делать и не надо
                    result = timeMap.First();
                    break;
                default:
                    // Несколько нитей - необходимо составить индекс по времени
                    var timeIndex = makeTimeIndex(timeMap, time_map_size);
                    // теперь слияние списков
                    makeMultiThreadReport(timeIndex, result);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Составление индекса сборки
        /// </summary>
        static ReportIndexItem[] makeTimeIndex(List<List<AHistoryItem>> time_map, int time_map_size) {
            ReportIndexItem[] result = new ReportIndexItem[time_map_size];
            int curr_index = 0;
            // Lists are ordered by the time of their first item, the order that the merge and
            // shiftTimeIndex then keep.
            foreach (List<AHistoryItem> timeItem in from item in time_map orderby item.First().Timestamp select item)
                result[curr_index++] = new ReportIndexItem(timeItem);
            return result;
        }

        /// <summary>
        /// Drains the head list while its next item is not later than the second list's, then
        /// reinserts the head by its new stamp; at least two lists are needed. E.g. A at 1,4 and B
        /// at 2,3: take A1, shift, take B2 and B3, shift, take A4, giving 1,2,3,4.
        /// </summary>
        static void makeMultiThreadReport(ReportIndexItem[] time_index, List<AHistoryItem> report_list) {
            while(true) {
                var item = time_index[0];
                // Ends when the head is exhausted. An exhausted list carries the time it ran out,
                // which sorts it behind pending items.
                if (item.CurrentIndex == -1) return;
                AHistoryItem historyItem;
                while (item.FirstTimeStamp <= time_index[1].FirstTimeStamp) {
                    if ((historyItem = item.next()) == null) break;
                    report_list.Add(historyItem);
                }
                shiftTimeIndex(time_index);
            }
        }

        /// <summary>
        /// Swaps the first two entries, then moves the old head past every entry whose stamp is not
        /// later than its own, keeping the array ordered; with two entries the swap alone does it.
        /// </summary>
        private static void shiftTimeIndex(ReportIndexItem[] time_index) {
            ReportIndexItem swap = time_index[0];
            time_index[0] = time_index[1];
            time_index[1] = swap;
            for (int t1 = 2; t1 < time_index.Length; t1++) {
                if (swap.FirstTimeStamp < time_index[t1].FirstTimeStamp) { // если надо передвинуть
                    Array.Copy(time_index, 2, time_index, 1, t1 - 2);
                    time_index[t1 - 1] = swap;
                    return;
                }
                // если надо на самый конец уходить
                if (t1 == (time_index.Length - 1)) {
                    Array.Copy(time_index, 2, time_index, 1, t1 - 1);
                    time_index[t1] = swap;
                }
            }
        }


        /// <summary>
        /// Cursor over one thread's list: CurrentIndex is the next item to return, or -1 when none
        /// remain, and FirstTimeStamp is that item's time.
        /// </summary>
        sealed class ReportIndexItem {
            public DateTime FirstTimeStamp { get; private set; } = DateTime.Now;
            readonly List<AHistoryItem> HistoryItemsList;
            readonly internal int ListSize = 0;
            internal int CurrentIndex = -1;

            internal ReportIndexItem(List<AHistoryItem> history_items_list) {
                AHistoryItem firstHistoryItem;
                HistoryItemsList = history_items_list;
                if ((firstHistoryItem = history_items_list?.FirstOrDefault()) != null) {
                    CurrentIndex = 0;
                    FirstTimeStamp = firstHistoryItem.Timestamp;
                    ListSize = HistoryItemsList.Count;
                }
            }

            internal AHistoryItem next() {
                if (CurrentIndex == -1) return null;
                if (CurrentIndex >= ListSize) {
                    CurrentIndex = -1; // на выход - чтоб больше не возвращал
                    return null;
                }
                var result = HistoryItemsList[CurrentIndex++];
                if (CurrentIndex < ListSize)
                    FirstTimeStamp = HistoryItemsList[CurrentIndex].Timestamp;
                else {
                    CurrentIndex = -1; // сигнал о том что больше вернуть нечего
                    FirstTimeStamp = DateTime.Now;
                }
                return result;
            }
        }
    }
}
