/*
 * Abstract base for history entries: each keeps its creation time, can append itself to a list,
 * and takes its thread id from its owning level, or null without one.
 */
using System;
using System.Collections.Generic;

namespace uarm.Common.Tools {
    public abstract class AHistoryItem {
        public HistoryLevel OwnerLevel { get; protected set; }
        public virtual string ThreadId => OwnerLevel?.ThreadId;

        public readonly DateTime Timestamp = DateTime.Now;

        internal abstract void addTo(List<AHistoryItem> list);
        public abstract string Text { get; }
        public abstract string IndentedText { get; }
    }
}
