/*
 * A queue of reference-type items guarded by one private lock, so that enqueue, dequeue and count
 * calls from different threads never interleave inside the queue.
 */
using System.Collections.Generic;

namespace obveza.Logs.Threading
{
  internal class ConcurrentQueue<T> where T : class
  {
    private readonly Queue<T> Queue = new Queue<T>();
    private readonly object QueueLock = new object();
    
    public int Count
    {
      get
      {
        lock (QueueLock)
        {
          return Queue.Count;
        }
      }
    }

    public bool TryDequeue(out T currentObject)
    {
      currentObject = null;
      lock (QueueLock)
      {
        try
        {
          // On an empty queue, Dequeue throws; the catch turns that into false, with currentObject
          // left null.
          currentObject = Queue.Dequeue();
          return true;
        }
        catch { return false; }
      }
    }

    public void Enqueue(T item)
    {
      lock (QueueLock)
      {
        Queue.Enqueue(item);
      }
    }
  }
}
