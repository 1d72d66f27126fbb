// Stand-in for the host platform's enumerations (assembly Predefine).
namespace Puzzle.Predefine.Enum
{
    /// <summary>
    ///     The channels of the host's event platform.
    /// </summary>
    public enum EventPlatformChannelEnum
    {
        /// <summary>Messages for the widgets: every widget listens and checks the Guid.</summary>
        WidgetMessage,
        ChangeSymbol,
        OrderTypeMatrixEvent,
        ReceiveTrackedSymbols,
        RefreshTradingAccount,
        SetSyncSymbol,
        AddOrderTicketRelateSymbol,
    }
}

namespace Puzzle.Predefine.Enum.Menu
{
    /// <summary>
    ///     The host's menu items that a widget can ask it to open.
    /// </summary>
    public enum MenuGroupItems
    {
        OrderInformationAddItem,
    }
}
