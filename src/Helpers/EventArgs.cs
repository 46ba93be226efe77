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

    /// <summary>
    /// Title and message of an alert that a view model asks its page to show.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        public string? Title { get; set; }
        public string? Message { get; set; }
    }
}
