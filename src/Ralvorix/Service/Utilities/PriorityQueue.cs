using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Service.Utilities
{
    /// <summary>
    /// A priority queue is a collection of items ordered by priority, and allows an efficient way to take the "highest" (or lowest) priority item. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PriorityQueue<T> : IEnumerable<T> {
        /// <summary>
        /// One FIFO queue per priority; index 0 is the highest priority and is dequeued first.
        /// </summary>
        private readonly Queue<T>[] _queue;
        private readonly int _maxPriority;
        private readonly object _lock = new object();

        public PriorityQueue(int maxPriority) {
            _maxPriority = maxPriority;
            // Sized maxPriority + 1 so priorities 0 through maxPriority inclusive are valid;
            // maxPriority 3 gives four queues.
            _queue = new Queue<T>[maxPriority + 1];
            for (var priority = 0; priority <= maxPriority; priority++)
                _queue[priority] = new Queue<T>();
        }

        /// <summary>
        /// Amount of tasks in the queue
        /// </summary>
        public int Count {
            get {
                lock (_lock)
                    return _queue.Sum(x => x.Count);
            }
        }

        /// <summary>
        /// Retrieve the number of tasks with the priority specified
        /// </summary>
        /// <param name="priority">The priority of the tasks to count</param>
        /// <returns>The number of tasks with the specified priority</returns>
        public int GetCount(int priority) {
            // Only the upper bound is checked; a negative priority fails on the array index
            // instead.
            if (priority > _maxPriority)
                throw new ArgumentOutOfRangeException("The priority specified should be in the range 0 - " + _maxPriority);
            lock (_lock)
                return _queue[priority].Count;
        }

        /// <summary>
        /// Add a new item to the queue with the given priority
        /// </summary>
        /// <param name="obj">The object to add</param>
        /// <param name="priority">The object priority</param>
        public void Enqueue(T obj, int priority) {
            if (priority > _maxPriority)
                throw new ArgumentOutOfRangeException("The priority specified should be in the range 0 - " + _maxPriority);
            lock (_lock)
                _queue[priority].Enqueue(obj);
        }

        /// <summary>
        /// Dequeue the oldest highest priority item
        /// </summary>
        /// <returns>The item that was the oldest in the highest priority queue</returns>
        public T Dequeue() {
            lock (_lock) {
                for (var priority = 0; priority <= _maxPriority; priority++) {
                    if (_queue[priority].Count > 0)
                        return _queue[priority].Dequeue();
                }
                // An empty queue returns default(T), so for reference types null means empty,
                // which cannot be told apart from a stored null.
                return default(T);
            }
        }

        /// <summary>
        /// Clears all queued items
        /// </summary>
        public void Clear() {
            lock (_lock) {
                foreach (var obj in _queue)
                    obj.Clear();
            }
        }

        /// <summary>
        /// Returns an enumerator for each queue
        /// </summary>
        public IEnumerable<IEnumerable<T>> GetAllEnumerators()
        {
            // The lock is held across yields until the enumeration finishes or is disposed;
            // leaving an enumeration open blocks other callers.
            lock (_lock) {
                foreach (var queue in _queue)
                {
                    // Each priority is handed out as an array copy, so later changes do not affect
                    // it.
                    yield return queue.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns a snapshot array of all the objects in the queue for the priority specified at the time of the call
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public IEnumerable<T> GetEnumerator(int priority)
        {
            if (priority > _maxPriority)
                throw new ArgumentOutOfRangeException("The priority specified should be in the range 0 - " + _maxPriority);
            lock (_lock) {
                return _queue[priority].ToArray();
            }
        }

        /// <summary>
        /// Pretends that any call to an Enumerator is a call to GetAll
        /// </summary>
        /// <returns></returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Copies under the lock so enumeration works on a snapshot ordered by priority and is
            // unaffected by concurrent changes.
            var result = new List<T>();
            lock (_lock) {
                foreach (var queue in _queue)
                {
                    result.AddRange(queue);
                }
            }
            return result.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A check if a certain item is already in the queue
        /// </summary>
        /// <param name="predicate">A lambda expression defining how to check</param>
        /// <returns>True if one or more elements in the queue matches the lambda expression</returns>
        public bool AlreadyInQueue(Func<T, bool> predicate)
        {
            // Runs on a snapshot; another thread may add a matching item straight after this
            // returns.
            return this.Any(predicate);
        }
    }
}
