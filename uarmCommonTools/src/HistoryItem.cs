/*
 * A leaf history entry that holds one message recorded under a HistoryLevel. It renders itself
 * with its owner's indent or item header, and when a level flattens its steps into a report, it
 * adds only itself.
 */
using System;
using System.Collections.Generic;

namespace uarm.Common.Tools
{
    internal class HistoryItem : AHistoryItem
    {
        public override string Text { get { return this.Message; } }
        
        public override string IndentedText { get { return this.OwnerLevel.Indent + " " + this.Message; } }

        internal HistoryItem(string message, HistoryLevel owner_level) 
        {
            this.OwnerLevel = owner_level;
            this.Message = message;
        }

        internal readonly string Message;

        public override string ToString()
        {
            // The {1:D3} format pads milliseconds to three digits, so 7 ms prints as 007.
            return String.Format
                ("{0}.{1:D3} | {2} {3}",
                Timestamp, Timestamp.Millisecond, this.OwnerLevel.itemHeader(), this.Message
                );
        }

        internal override void addTo(List<AHistoryItem> list)
        {
            list.Add(this);
        }
        
    }
}
