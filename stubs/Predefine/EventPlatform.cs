// Stand-in for the host platform's event platform and log (assembly Predefine): an in-process
// publish/subscribe, one platform per channel, and a log that writes to the console.
namespace Puzzle.Predefine.Host
{
    using System;
    using System.Collections.Generic;

    using Puzzle.Interfaces.Infrastructure;
    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Interfaces;

    public class EventPlatform : IEventPlatform
    {
        private readonly List<Action<object>> subscribers = new List<Action<object>>();

        public void Subscribe(Action<object> handler)
        {
            this.subscribers.Add(handler);
        }

        /// <summary>
        ///     Removes every delegate equal to the handler (the same method on the same target).
        /// </summary>
        public void Unsubscribe(Action<object> handler)
        {
            this.subscribers.RemoveAll(s => s.Equals(handler));
        }

        /// <summary>
        ///     Hands the message to every subscriber at once, on the caller's thread.
        /// </summary>
        public void Publish(object message)
        {
            foreach (var subscriber in this.subscribers.ToArray())
            {
                subscriber(message);
            }
        }
    }

    public class EventPlatformFactory : IEventPlatformFactory
    {
        private readonly Dictionary<EventPlatformChannelEnum, IEventPlatform> platforms = new Dictionary<EventPlatformChannelEnum, IEventPlatform>();

        public IEventPlatform FetchEventPlatform(EventPlatformChannelEnum channel)
        {
            IEventPlatform platform;
            if (!this.platforms.TryGetValue(channel, out platform))
            {
                platform = new EventPlatform();
                this.platforms[channel] = platform;
            }

            return platform;
        }
    }

    public class ConsoleLogs : ICommonLogs
    {
        public void Error(object sender, Exception ex)
        {
            Console.WriteLine("ERROR [" + sender + "] " + ex);
        }

        public void Debug(object sender, string message)
        {
            Console.WriteLine("DEBUG [" + sender + "] " + message);
        }
    }
}
