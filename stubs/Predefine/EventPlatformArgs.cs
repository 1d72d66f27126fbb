// Stand-in for the host platform's event platform messages (assembly Predefine).
namespace Puzzle.Predefine.Domains
{
    using System;

    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Interfaces;

    /// <summary>
    ///     A message on the event platform, addressed to the widgets of one channel (Guid).
    /// </summary>
    public class EventPlatformArgs
    {
        public EventPlatformArgs(object sender, Guid guid)
        {
            this.Sender = sender;
            this.Guid = guid;
        }

        public object Sender { get; }

        public Guid Guid { get; }

        public EventPlatformChannelEnum EventPlatformChannel { get; private set; }

        public object Args { get; set; }

        public void SetChannel(EventPlatformChannelEnum channel)
        {
            this.EventPlatformChannel = channel;
        }
    }

    /// <summary>
    ///     Symbols for a window: AddType 0 sets or adds tabs, AddType 1 fills an empty window or opens MDI children.
    /// </summary>
    public class AddNewTabEventPlatformArgs : EventPlatformArgs
    {
        public AddNewTabEventPlatformArgs(object sender, Guid guid)
            : base(sender, guid)
        {
            this.SetChannel(EventPlatformChannelEnum.ReceiveTrackedSymbols);
        }

        public int AddType { get; set; }

        public bool IsAddNewTab { get; set; }
    }

    /// <summary>
    ///     Whether the widgets of a channel follow the symbol selected elsewhere.
    /// </summary>
    public class SetSyncSymbolEventPlatformArgs : EventPlatformArgs
    {
        public SetSyncSymbolEventPlatformArgs(object sender, Guid guid)
            : base(sender, guid)
        {
            this.SetChannel(EventPlatformChannelEnum.SetSyncSymbol);
        }

        public bool IsSync { get; set; }
    }

    /// <summary>
    ///     What a widget is opened with; Args holds its symbol, if any.
    /// </summary>
    public class OpenWidgetEventPlatformArgs : EventPlatformArgs
    {
        public OpenWidgetEventPlatformArgs(object sender, Guid guid)
            : base(sender, guid)
        {
        }

        public bool SyncSymbol { get; set; }

        public string BrokerId { get; set; }

        public string AccountId { get; set; }

        public IMdiWindow From { get; set; }
    }

    /// <summary>
    ///     Asks the host to open another widget beside the sender.
    /// </summary>
    public class OpenAddNewTabWidgetEventPlatformArgs : OpenWidgetEventPlatformArgs
    {
        public OpenAddNewTabWidgetEventPlatformArgs(object sender, Guid guid)
            : base(sender, guid)
        {
        }

        public bool IsTopmost { get; set; }
    }
}
