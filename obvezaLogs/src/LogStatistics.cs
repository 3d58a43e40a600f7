/*
 * Counts log messages per LogMsgTypes value in a Hashtable keyed by the value's name. Every name
 * is set to 0 at construction.
 */
using System;
using System.Collections;

namespace obveza.Logs
{
    public class LogStatistics
    {
        public LogStatistics()
        {
            counts = new Hashtable();
            foreach (var type in Enum.GetValues(typeof(LogMsgTypes)))
            {
                counts[Enum.GetName(typeof(LogMsgTypes), type)] = 0;
            }
        }

        internal void Increment(LogMsgTypes type)
        {
            if (counts == null)
            {
                return;
            }

            var c = counts[Enum.GetName(typeof(LogMsgTypes), type)];
            // Names not set up in the constructor are ignored rather than added.
            if (c != null)
            {
                counts[Enum.GetName(typeof(LogMsgTypes), type)] = ((int) c) + 1;
            }
        }

        public int GetCount(LogMsgTypes type)
        {
            if (counts == null)
            {
                return 0;
            }

            var c = counts[Enum.GetName(typeof(LogMsgTypes), type)];
            return (c != null) ? ((int) c) : 0;
        }

        public void Clear()
        {
            // The keys are copied first, because assigning through the indexer while enumerating
            // the live Keys collection invalidates the enumerator.
            foreach (var key in new ArrayList(counts.Keys))
            {
                counts[key] = 0;
            }
        }

        private readonly Hashtable counts;
    }
}
