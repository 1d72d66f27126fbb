// Stand-in for the host platform's interfaces (assembly Predefine): the logger, the event
// platform and the MDI window, with only the members the order ticket calls.
namespace Puzzle.Interfaces.Infrastructure
{
    using System;

    /// <summary>
    ///     The host's log.
    /// </summary>
    public interface ICommonLogs
    {
        void Error(object sender, Exception ex);

        void Debug(object sender, string message);
    }
}

namespace Puzzle.Predefine.Interfaces
{
    using System;

    using Puzzle.Predefine.Domains;
    using Puzzle.Predefine.Enum;

    /// <summary>
    ///     One publish/subscribe channel of the host.
    /// </summary>
    public interface IEventPlatform
    {
        void Subscribe(Action<object> handler);

        void Unsubscribe(Action<object> handler);

        void Publish(object message);
    }

    /// <summary>
    ///     Hands out the one event platform of each channel.
    /// </summary>
    public interface IEventPlatformFactory
    {
        IEventPlatform FetchEventPlatform(EventPlatformChannelEnum channel);
    }

    /// <summary>
    ///     The host's window that holds widgets as tabs.
    /// </summary>
    public interface IMdiWindow
    {
        void AddTab(SymbolInfoBase symbolInfo, string title, bool isSelected);

        void AddMdiChild(SymbolInfoBase symbolInfo, string title);

        void ShowSearchMask();

        void HideSearchMask();

        void SendMessageToTitleContent(EventPlatformArgs args);
    }
}
