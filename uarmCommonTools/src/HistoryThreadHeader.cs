/*
 * Tracks one thread's level tree: MainHistoryLevel is its root, and CurrentHistoryLevel is the
 * deepest open level, where new levels are attached.
 */
using System.Collections.Generic;

namespace uarm.Common.Tools {
    class HistoryThreadHeader {
        internal bool Empty => (MainHistoryLevel == null);

        HistoryLevel MainHistoryLevel;

        HistoryLevel CurrentHistoryLevel;

        internal string threadId => CurrentHistoryLevel?.ThreadId ?? MainHistoryLevel?.ThreadId;

        internal HistoryLevel addLevel(HistoryLevel new_level) {
            HistoryLevel old_current = null;
            if (MainHistoryLevel == null) {
                MainHistoryLevel = new_level;
            } else {
                old_current = CurrentHistoryLevel;
                CurrentHistoryLevel.addLevel(new_level);
            }
            CurrentHistoryLevel = new_level;
            // Returns the previously current level, or null when the new level became the root.
            return old_current;
        }

            internal void setCurrentLevel(HistoryLevel new_current_level) {
            CurrentHistoryLevel = new_current_level;
            // A null current level also clears the root, which is what Empty reports and what
            // FlightRecorder uses to drop the thread.
            if (CurrentHistoryLevel == null) MainHistoryLevel = null;
        }

        internal List<AHistoryItem> makeItemsList() {
            List<AHistoryItem> historyItemsList = new List<AHistoryItem>();
            MainHistoryLevel?.addTo(historyItemsList);
            return historyItemsList;
        }

        public string getLastMessage()
        {
            // Text of the current level's last step, or empty when it has no steps.
            return CurrentHistoryLevel.Steps.lastOrDefault()?.Text ?? string.Empty;
        }
    }
}
