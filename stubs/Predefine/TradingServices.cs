// Stand-in for the host platform's trading server and trade settings (assembly Predefine): in
// memory, given their data by the host. Orders it accepts stay working (nothing fills) until cancelled.
namespace Puzzle.Predefine.Domains
{
    using System.Collections.Generic;

    public class TradingAccount
    {
        public string BrokerId { get; set; }

        public string AccountId { get; set; }

        public decimal AvailableFunds { get; set; }

        /// <summary>
        ///     The net position per code: positive long, negative short.
        /// </summary>
        public Dictionary<string, int> NetPositions { get; } = new Dictionary<string, int>();

        public override string ToString()
        {
            return this.BrokerId + "-" + this.AccountId;
        }
    }
}

namespace Puzzle.Predefine.Domains.Services.Order
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Interfaces;

    public enum OrderType
    {
        Limit,
        Market,
        /// <summary>Takes a second (stop) price beside the limit price.</summary>
        StopLimit,
    }

    public enum TimeInForce
    {
        ROD,
        IOC,
        FOK,
    }

    public enum PositionEffect
    {
        Auto,
        Open,
        Close,
    }

    public enum HedgeFlag
    {
        Speculation,
        Hedge,
    }

    public class Order
    {
        public TradingAccount Account { get; set; }

        public string Symbol { get; set; }

        /// <summary>
        ///     1 buy, 2 sell.
        /// </summary>
        public int Side { get; set; }

        public int Qty { get; set; }

        public decimal Price { get; set; }

        public decimal StopPrice { get; set; }

        public OrderType OrderType { get; set; }

        public TimeInForce TimeInForce { get; set; }

        public PositionEffect PositionEffect { get; set; }

        public HedgeFlag HedgeFlag { get; set; }
    }

    public class TradingService
    {
        private readonly List<TradingAccount> accounts = new List<TradingAccount>();

        private readonly List<Order> workingOrders = new List<Order>();

        /// <summary>
        ///     Raised when the accounts are loaded, as after a login.
        /// </summary>
        public event Action AccountsLoaded;

        public IEnumerable<TradingAccount> Accounts => this.accounts;

        public void LoadAccounts(IEnumerable<TradingAccount> accounts)
        {
            this.accounts.Clear();
            this.accounts.AddRange(accounts);
            this.AccountsLoaded?.Invoke();
        }

        public int GetNetPosition(TradingAccount account, string symbol)
        {
            int qty;
            return account.NetPositions.TryGetValue(symbol, out qty) ? qty : 0;
        }

        public void SendOrder(Order order)
        {
            this.workingOrders.Add(order);
        }

        public void CancelOrder(Order order)
        {
            this.workingOrders.Remove(order);
        }

        /// <summary>
        ///     The working orders of the account in the code, oldest first.
        /// </summary>
        public List<Order> GetWorkingOrders(TradingAccount account, string symbol)
        {
            return this.workingOrders.Where(o => o.Account == account && o.Symbol == symbol).ToList();
        }

        /// <summary>
        ///     The lots the account's available funds pay the margin of, less the working orders on that side.
        /// </summary>
        public int GetCanOpenVolume(TradingAccount account, SymbolInfoBase symbolInfo, int side)
        {
            var lots = symbolInfo.Margin > 0 ? (int)(account.AvailableFunds / symbolInfo.Margin) : 0;
            var working = this.GetWorkingOrders(account, symbolInfo.Symbol).Where(o => o.Side == side).Sum(o => o.Qty);
            return Math.Max(0, lots - working);
        }
    }

    /// <summary>
    ///     An allowed order type / time in force pair.
    /// </summary>
    public class OrderTypeMatrixItem
    {
        public OrderType OrderType { get; set; }

        public TimeInForce TimeInForce { get; set; }

        public bool IsDefault { get; set; }
    }

    public class TradePreference
    {
        public int DefaultQty { get; set; }

        /// <summary>
        ///     0 bid, 1 last, 2 ask.
        /// </summary>
        public int DefaultPriceSource { get; set; }

        public List<OrderTypeMatrixItem> OrderTypeMatrix { get; } = new List<OrderTypeMatrixItem>();
    }

    public class TradeSettingService
    {
        private readonly Dictionary<string, TradePreference> preferences = new Dictionary<string, TradePreference>();

        private readonly IEventPlatformFactory eventPlatformFactory;

        public TradeSettingService(IEventPlatformFactory eventPlatformFactory)
        {
            this.eventPlatformFactory = eventPlatformFactory;
        }

        /// <summary>
        ///     Sets a code's preference, or with an empty code the one for every code without its own,
        ///     and publishes OrderTypeMatrixEvent.
        /// </summary>
        public void SetTradePreference(string symbol, TradePreference preference)
        {
            this.preferences[symbol] = preference;
            var args = new EventPlatformArgs(this, Guid.Empty) { Args = symbol };
            args.SetChannel(EventPlatformChannelEnum.OrderTypeMatrixEvent);
            this.eventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.OrderTypeMatrixEvent).Publish(args);
        }

        public TradePreference GetTradePreference(string symbol)
        {
            TradePreference preference;
            return symbol != null && this.preferences.TryGetValue(symbol, out preference) ? preference : this.preferences[string.Empty];
        }
    }
}
