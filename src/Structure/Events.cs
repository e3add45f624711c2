using System;

namespace Structure
{
    /// <summary>
    /// Event arguments carrying one value that handlers can read but not replace.
    /// </summary>
    public class ReadOnlyEventArgs<T> : EventArgs
    {
        public ReadOnlyEventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; private set; }
    }

    public static class EventHandlerExtensions
    {
        public static ReadOnlyEventArgs<T> CreateReadOnlyArgs<T>(this EventHandler<ReadOnlyEventArgs<T>> handler, T value)
        {
            return new ReadOnlyEventArgs<T>(value);
        }

        /// <summary>
        /// Raising an event that has no subscriber does nothing.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
