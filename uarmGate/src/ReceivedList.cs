/*
 * Holds a batch of received SourceItem messages and feeds them one at a time to a callback,
 * tracking the item in progress.
 */
using System.Collections.Generic;
using System.Linq;
using obveza.Transport;

namespace uarm.Gate
{
    internal class ReceivedList
    {
        public delegate bool ItemProcessorDelegate(SourceItem item);

        public readonly List<SourceItem> Messages;
        
        public SourceItem CurrentItem { get; set; }

        public bool Empty =>
            !Messages.Any();

        public ReceivedList(List<SourceItem> messages)
        {
            Messages = messages;
        }

        public void process(ItemProcessorDelegate item_processor)
        {
            foreach (SourceItem si in Messages)
            {
                try
                {
                    CurrentItem = si;
                    if (!item_processor.Invoke(si))
                    {
                        break;
                    }

                }
                finally
                {
                    // Runs even when the callback throws or returns false; items after a stop keep
                    // their Data.
                    si.Data = null;
                }
            }
        }
    }
}
