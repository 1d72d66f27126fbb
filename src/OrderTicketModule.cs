/*
 * Holds the host's log and services for the order ticket and builds its views. The constructor
 * copies the log and the four services into static properties. OrderTicketViewModel reads those
 * properties directly, so one module is built before any ticket needs them, and building another
 * one replaces what later calls read. Only the event platform factory stays per instance, and it
 * is handed to each view.
 */
namespace OrderTicket
{
    using OrderTicket.Views;

    using Puzzle.Interfaces.Infrastructure;
    using Puzzle.Predefine.Domains.Services;
    using Puzzle.Predefine.Domains.Services.Order;
    using Puzzle.Predefine.Interfaces;

    /// <summary>
    ///     The order ticket's module: the host creates it once with its services, then asks it for tickets.
    /// </summary>
    public class OrderTicketModule
    {
        private readonly IEventPlatformFactory eventPlatformFactory;

        public OrderTicketModule(
            IEventPlatformFactory eventPlatformFactory,
            ICommonLogs commonLogs,
            SymbolInfoService symbolInfoService,
            QuoteService quoteService,
            TradingService tradingService,
            TradeSettingService tradeSettingService)
        {
            this.eventPlatformFactory = eventPlatformFactory;
            CommonLogs = commonLogs;
            SymbolInfoService = symbolInfoService;
            QuoteService = quoteService;
            TradingService = tradingService;
            TradeSettingService = tradeSettingService;
        }

        /// <summary>
        /// OrderTicketViewModel copies this log into its own static readonly field once, when that
        /// type is initialized, so a later assignment here does not reach it.
        /// </summary>
        public static ICommonLogs CommonLogs { get; private set; }

        public static SymbolInfoService SymbolInfoService { get; private set; }

        public static QuoteService QuoteService { get; private set; }

        public static TradingService TradingService { get; private set; }

        public static TradeSettingService TradeSettingService { get; private set; }

        /// <summary>
        ///     A new ticket, for the host to open.
        /// </summary>
        public OrderTicketView CreateView()
        {
            // Each call gives a new view sharing this module's factory; MdiWindow calls it again
            // for every tab it adds.
            return new OrderTicketView(this.eventPlatformFactory);
        }
    }
}
