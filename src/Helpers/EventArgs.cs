using System;

namespace EvdeTo.Helpers
{
    /// <summary>
    /// Event arguments that carry a single read-only value of type T.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public T Value { get; }

        public EventArgs(T value)
        {
            Value = value;
        }
    }
}
