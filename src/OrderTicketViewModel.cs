namespace OrderTicket.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using OrderTicket.Views;

    using Puzzle.Interfaces.Infrastructure;
    using Puzzle.Predefine.Domains;
    using Puzzle.Predefine.Domains.Services;
    using Puzzle.Predefine.Domains.Services.Order;

    /// <summary>
    ///     The order ticket's view model: drives the view's named controls and asks the host's services.
    /// </summary>
    public class OrderTicketViewModel
    {
        /// <summary>
        ///     Common log
        /// </summary>
        private static readonly ICommonLogs commonLogs = OrderTicketModule.CommonLogs;

        /// <summary>
        /// The view.
        /// </summary>
        public OrderTicketView view;

        /// <summary>
        /// 淨部位: the net position of the account in Symbol.
        /// </summary>
        private int netPosition;

        /// <summary>
        /// 可買 / 可賣: the capacity held for the account and Symbol, null until asked.
        /// </summary>
        private int? canBuy;

        private int? canSell;

        /// <summary>
        /// The order type / time in force pairs allowed for Symbol.
        /// </summary>
        private List<OrderTypeMatrixItem> orderTypeMatrix;

        public string Symbol { get; set; }

        public TradingAccount SelectTradingAccount { get; private set; }

        /// <summary>
        ///     Hooks the services' events, and the order type choice; handlers run on the UI thread.
        /// </summary>
        public void SetServiceEvents()
        {
            OrderTicketModule.SymbolInfoService.SymbolsLoaded += () =>
                this.view.Dispatcher.BeginInvoke(new Action(this.view.OnSymbolClassificationsUpdate));

            OrderTicketModule.QuoteService.QuoteUpdated += quote => this.view.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (quote.Symbol == this.Symbol)
                {
                    this.ShowQuote(quote);
                }
            }));

            // 登入後帳號載入: the account this ticket was opened with
            OrderTicketModule.TradingService.AccountsLoaded += () => this.view.Dispatcher.BeginInvoke(new Action(() =>
                this.view.SetAccount(OrderTicketModule.TradingService.Accounts.FirstOrDefault(
                    a => a.BrokerId == this.view.m_broker && a.AccountId == this.view.m_account))));

            this.view.comboBox_orderType.SelectionChanged += (sender, e) => this.SetTimeInForce();
        }

        /// <summary>
        ///     A HOT alias gives the code of the contract it stands for now; any other code is unchanged.
        /// </summary>
        public string ConvertFromHOT(string symbol)
        {
            var symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(symbol);
            return symbolInfo == null ? symbol : symbolInfo.Symbol;
        }

        /// <summary>
        ///     A contract code gives its HOT alias when that alias stands for this very contract; else it is unchanged.
        /// </summary>
        public string ConvertToHOT(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                return symbol;
            }

            var hotSymbol = symbol.Substring(0, symbol.LastIndexOf('.') + 1) + "HOT";
            var symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(hotSymbol);
            return symbolInfo != null && symbolInfo.Symbol == symbol ? hotSymbol : symbol;
        }

        public void ClearSymbolData()
        {
            this.view.textBox_qty.Text = string.Empty;
            this.view.textBox_price.Text = string.Empty;
            this.view.textBox_price2.Text = string.Empty;
            this.ShowQuote(null);
        }

        /// <summary>
        ///     Forgets the position and the capacity; the selected account stays.
        /// </summary>
        public void ClearAccountData()
        {
            this.netPosition = 0;
            this.canBuy = null;
            this.canSell = null;
            this.view.text_canBuy.Text = string.Empty;
            this.view.text_canSell.Text = string.Empty;
        }

        public void SetAccount(TradingAccount account, Guid channel)
        {
            commonLogs.Debug(this, "[SetAccount] channel=" + channel + " account=" + account);
            this.SelectTradingAccount = account;
            this.QueryPosition();
            this.QueryCanOpenVolume(false);
        }

        public void QueryPosition()
        {
            this.netPosition = this.SelectTradingAccount == null || string.IsNullOrEmpty(this.Symbol)
                ? 0
                : OrderTicketModule.TradingService.GetNetPosition(this.SelectTradingAccount, this.Symbol);
        }

        /// <summary>
        ///     Applies the symbol's trade settings: order conditions, default quantity and price, capacity.
        /// </summary>
        public void GetTradePreferenceSetting(string symbol, bool setQty, bool setPrice)
        {
            var preference = OrderTicketModule.TradeSettingService.GetTradePreference(symbol);
            this.GetOrderTypeMatrix();
            if (setQty)
            {
                this.view.textBox_qty.Text = preference.DefaultQty.ToString(CultureInfo.InvariantCulture);
            }

            this.ShowQuote(OrderTicketModule.QuoteService.GetQuote(symbol));
            if (setPrice)
            {
                this.SetPrice(preference.DefaultPriceSource);
            }

            this.QueryCanOpenVolume(false);
        }

        /// <summary>
        ///     Fills the order conditions allowed for Symbol, keeping each choice that is still allowed.
        /// </summary>
        public void GetOrderTypeMatrix()
        {
            if (string.IsNullOrEmpty(this.Symbol))
            {
                return;
            }

            this.orderTypeMatrix = OrderTicketModule.TradeSettingService.GetTradePreference(this.Symbol).OrderTypeMatrix;
            var defaultItem = this.orderTypeMatrix.FirstOrDefault(m => m.IsDefault) ?? this.orderTypeMatrix.FirstOrDefault();
            SetItems(this.view.comboBox_orderType, this.orderTypeMatrix.Select(m => m.OrderType).Distinct().ToList(), defaultItem?.OrderType);
            SetItems(this.view.comboBox_positionEffect, Enum.GetValues(typeof(PositionEffect)), PositionEffect.Auto);
            SetItems(this.view.comboBox_hedgeFlag, Enum.GetValues(typeof(HedgeFlag)), HedgeFlag.Speculation);
            this.SetTimeInForce();
        }

        public void ChangeQty(int step)
        {
            int qty;
            int.TryParse(this.view.textBox_qty.Text, out qty);
            this.view.textBox_qty.Text = Math.Max(1, qty + step).ToString(CultureInfo.InvariantCulture);
        }

        public void ChangePrice(int step)
        {
            this.StepPrice(this.view.textBox_price, step);
        }

        public void ChangePrice2(int step)
        {
            this.StepPrice(this.view.textBox_price2, step);
        }

        /// <summary>
        ///     Copies the latest bid (0), last (1) or ask (2) into the price box.
        /// </summary>
        public void SetPrice(int source)
        {
            var quote = OrderTicketModule.QuoteService.GetQuote(this.Symbol);
            if (quote != null)
            {
                this.view.textBox_price.Text = FormatPrice(source == 0 ? quote.Bid : source == 1 ? quote.Last : quote.Ask);
            }
        }

        /// <summary>
        ///     Sends the ticket's order, 1 buy or 2 sell.
        /// </summary>
        public void NewOrder(int side)
        {
            int qty;
            int.TryParse(this.view.textBox_qty.Text, out qty);
            this.SendOrder(side, qty, this.view.comboBox_positionEffect.SelectedItem as PositionEffect?);
        }

        /// <summary>
        ///     平倉: the opposite side for the whole net position; nothing when flat.
        /// </summary>
        public void CloseNetPosition()
        {
            this.QueryPosition();
            if (this.netPosition != 0)
            {
                this.SendOrder(this.netPosition > 0 ? 2 : 1, Math.Abs(this.netPosition), PositionEffect.Close);
            }
        }

        public void CancelAll()
        {
            foreach (var order in OrderTicketModule.TradingService.GetWorkingOrders(this.SelectTradingAccount, this.Symbol))
            {
                OrderTicketModule.TradingService.CancelOrder(order);
            }
        }

        /// <summary>
        ///     Cancels the newest working order of the account in Symbol.
        /// </summary>
        public void CancelLast()
        {
            var order = OrderTicketModule.TradingService.GetWorkingOrders(this.SelectTradingAccount, this.Symbol).LastOrDefault();
            if (order != null)
            {
                OrderTicketModule.TradingService.CancelOrder(order);
            }
        }

        /// <summary>
        ///     Shows the capacity after the labels; reload asks again even when an answer is held.
        /// </summary>
        public void QueryCanOpenVolume(bool reload)
        {
            this.view.ChangeTextBySymbol();
            var symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(this.Symbol);
            if (this.SelectTradingAccount == null || symbolInfo == null)
            {
                return;
            }

            if (reload || this.canBuy == null)
            {
                this.canBuy = OrderTicketModule.TradingService.GetCanOpenVolume(this.SelectTradingAccount, symbolInfo, 1);
                this.canSell = OrderTicketModule.TradingService.GetCanOpenVolume(this.SelectTradingAccount, symbolInfo, 2);
            }

            this.view.text_canBuy.Text += " " + this.canBuy;
            this.view.text_canSell.Text += " " + this.canSell;
        }

        private static void SetItems(ComboBox comboBox, IList items, object defaultItem)
        {
            var selected = comboBox.SelectedItem;
            comboBox.ItemsSource = items;
            comboBox.SelectedItem = selected != null && items.Contains(selected) ? selected : defaultItem;
        }

        private static bool TryParsePrice(string text, out decimal price)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out price);
        }

        private static string FormatPrice(decimal price)
        {
            return price.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        ///     The time in force values allowed with the chosen order type; the second price only for an order type that takes one.
        /// </summary>
        private void SetTimeInForce()
        {
            if (this.orderTypeMatrix == null)
            {
                return;
            }

            var orderType = this.view.comboBox_orderType.SelectedItem as OrderType?;
            var items = this.orderTypeMatrix.Where(m => m.OrderType == orderType).ToList();
            var defaultItem = items.FirstOrDefault(m => m.IsDefault) ?? items.FirstOrDefault();
            SetItems(this.view.comboBox_timeInForce, items.Select(m => m.TimeInForce).ToList(), defaultItem?.TimeInForce);
            this.view.grid_price2.Visibility = orderType == OrderType.StopLimit ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowQuote(Quote quote)
        {
            this.view.text_bid.Text = quote == null ? string.Empty : FormatPrice(quote.Bid);
            this.view.text_tradingPrice.Text = quote == null ? string.Empty : FormatPrice(quote.Last);
            this.view.text_ask.Text = quote == null ? string.Empty : FormatPrice(quote.Ask);
        }

        /// <summary>
        ///     Moves a price box by ticks of the symbol, from the last price when the box is empty.
        /// </summary>
        private void StepPrice(TextBox priceBox, int step)
        {
            var symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(this.Symbol);
            if (symbolInfo == null)
            {
                return;
            }

            decimal price;
            if (!TryParsePrice(priceBox.Text, out price))
            {
                var quote = OrderTicketModule.QuoteService.GetQuote(this.Symbol);
                if (quote == null)
                {
                    return;
                }

                price = quote.Last;
            }

            priceBox.Text = FormatPrice(price + (step * symbolInfo.TickSize));
        }

        /// <summary>
        ///     Sends an order of the ticket's conditions; when a field is missing nothing is sent and the reason is logged.
        /// </summary>
        private void SendOrder(int side, int qty, PositionEffect? positionEffect)
        {
            var orderType = this.view.comboBox_orderType.SelectedItem as OrderType?;
            var timeInForce = this.view.comboBox_timeInForce.SelectedItem as TimeInForce?;
            var hedgeFlag = this.view.comboBox_hedgeFlag.SelectedItem as HedgeFlag?;
            decimal price = 0;
            decimal stopPrice = 0;
            string missing = null;
            if (string.IsNullOrEmpty(this.Symbol))
            {
                missing = "symbol";
            }
            else if (this.SelectTradingAccount == null)
            {
                missing = "account";
            }
            else if (qty < 1)
            {
                missing = "quantity";
            }
            else if (orderType == null || timeInForce == null || positionEffect == null || hedgeFlag == null)
            {
                missing = "order conditions";
            }
            else if (orderType != OrderType.Market && !TryParsePrice(this.view.textBox_price.Text, out price))
            {
                missing = "price";
            }
            else if (orderType == OrderType.StopLimit && !TryParsePrice(this.view.textBox_price2.Text, out stopPrice))
            {
                missing = "second price";
            }

            if (missing != null)
            {
                commonLogs.Debug(this, "[SendOrder] no " + missing + ", order not sent");
                return;
            }

            OrderTicketModule.TradingService.SendOrder(new Order
            {
                Account = this.SelectTradingAccount,
                Symbol = this.Symbol,
                Side = side,
                Qty = qty,
                Price = price,
                StopPrice = stopPrice,
                OrderType = orderType.Value,
                TimeInForce = timeInForce.Value,
                PositionEffect = positionEffect.Value,
                HedgeFlag = hedgeFlag.Value,
            });
            this.QueryCanOpenVolume(true);
        }
    }
}
