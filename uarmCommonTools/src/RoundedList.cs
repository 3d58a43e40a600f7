/*
 * A fixed-capacity ring buffer. add writes at NextIndex and wraps to zero, overwriting the oldest
 * slot once Full is set. copyToList replays items oldest-first, lastOrDefault peeks at the newest,
 * and clean empties every slot. Each operation holds ItemsLock, so callbacks passed to copyToList
 * run under that lock.
 */
using System;
using System.Collections.Generic;

namespace uarm.Common.Tools
{
    /// <summary>
    /// List<T>, который автоматически очищает самые старые элементы, когда переполняется
    /// </summary>
    public class RoundedList<T> where T : class
    {
        public RoundedList(int size)
        {
            if (size <= 0)
                throw new ArgumentOutOfRangeException("size");
            Items = new T[size];
            NextIndex = 0;
        }

        public delegate void ItemCopyMethod(T item);
        
        public void add(T item)
        {
            lock (ItemsLock)
            {
            this.Items[this.NextIndex] = item;
            this.NextIndex++;
            // Example with size 3: after adding a, b and c, NextIndex wraps to 0 and Full is set;
            // adding d then replaces a.
            if(this.NextIndex == this.Items.Length)
            {
                this.Full = true;
                this.NextIndex = 0;
            }
            }
        }

        /// <summary>
        /// Последовательно копирует все элементы из этого list'а в другой list.
        /// </summary>
        /// <param name="copyItem"></param>
        public void copyToList(ItemCopyMethod copyItem)
        {
            lock(ItemsLock)
            {
                // When the list is full, the oldest item sits at NextIndex, so the tail from there
                // is replayed first, then the head up to NextIndex. With size 3 holding d, b, c
                // and NextIndex 1, the order is b, c, d.
                if (this.Full)
                    for (int i = this.NextIndex; i < this.Items.Length; i++)
                        copyItem(this.Items[i]);

                for (int i = 0; i < this.NextIndex; i++)
                    copyItem(this.Items[i]);
            }
        }

        /// <summary>
        /// Полная очистка внутреннего списка
        /// </summary>
        public void clean()
        {
            lock (ItemsLock)
            {
                for (int step = 0; step < this.Items.Length; step++)
                    this.Items[step] = default(T);
                this.NextIndex = 0;
                this.Full = false;
            }                
        }

        /// <summary>
        /// Получить последний элемент, internal может потеряться после операции add 
        /// </summary>
        /// <returns></returns>
        public T lastOrDefault()
        {
            lock (ItemsLock)
            {
                int nPointer = default(int);
                // NextIndex 0 means either empty (not Full) or just wrapped, in which case the
                // newest item is in the last slot.
                if (this.NextIndex == 0)
                {
                    if (!this.Full)
                        return default(T);
                    nPointer = this.Items.Length - 1;
                }
                else
                    nPointer = this.NextIndex - 1;
                return this.Items[nPointer];
            }
        }

        private readonly T[] Items;
        private readonly object ItemsLock = new object();
        private int NextIndex;
        private bool Full = false;
    }
}
