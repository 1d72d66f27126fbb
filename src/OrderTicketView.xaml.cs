/*
 * Code-behind for an order-entry widget that shows one trading symbol, passes button clicks and
 * price or quantity input to an OrderTicketViewModel, and reacts to event-platform messages. The
 * constructor makes the view model the DataContext and subscribes to order-type-matrix updates.
 * The symbol-change subscription exists only while the SyncSymbol flag is on; that flag comes from
 * open parameters, saved settings or SetSyncSymbol messages. Symbols that target this window
 * arrive through tracked-symbol messages, new-tab parameters, restored settings or synced symbol
 * changes, and each of these reaches SetSymbol, which clears old data, updates the view model and
 * reloads position and preferences. Most of this work is queued on the Dispatcher so it runs on
 * the UI thread, and isLoaded decides whether the base widget learns of the symbol at once or when
 * Loaded fires.
 */
namespace OrderTicket.Views
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using OrderTicket.ViewModels;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Puzzle.Interfaces.Infrastructure;
    using Puzzle.Predefine.Domains;
    using Puzzle.Predefine.Domains.Services.Order;
    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Enum.Menu;
    using Puzzle.Predefine.Interfaces;

    using I4Framework;

    /// <summary>
    ///     Interaction logic for OrderTicketView.xaml
    /// </summary>
    public partial class OrderTicketView : SimpleSymbolWidget
    {
        /// <summary>
        ///     Common log
        /// </summary>
        private static readonly ICommonLogs commonLogs = OrderTicketModule.CommonLogs;

        /// <summary>
        /// The view model.
        /// </summary>
        private OrderTicketViewModel viewModel;

        /// <summary>
        /// The change symbol platform.
        /// </summary>
        private IEventPlatform changeSymbolPlatform;

        /// <summary>
        /// The order type matrix platform
        /// </summary>
        private IEventPlatform orderTypeMatrixPlatform;

        /// <summary>
        /// 訂閱商品同步
        /// </summary>
        private bool SyncSymbol = false;

        /// <summary>
        /// 是否載入完成
        /// </summary>
        private bool isLoaded = false;

        private bool isDisposed;

        /// <summary>
        /// Symbol info resolved from saved settings; it stays null when the lookup fails, which
        /// lets OnSymbolClassificationsUpdate try the lookup again later.
        /// </summary>
        public SymbolInfoBase m_symbolInfo;

        /// <summary>
        /// Symbol text read from saved settings, kept even when no symbol info was found for it, so
        /// a later retry still knows what to look up.
        /// </summary>
        public string m_symbol = "";

        /// <summary>
        /// Broker id and account id from the open parameters; each keeps its previous value when
        /// the incoming id is null or empty.
        /// </summary>
        public string m_broker = "";

        public string m_account = "";

        /// <summary>
        ///     Initializes a new instance of the <see cref="OrderTicketView" /> class.
        /// </summary>
        public OrderTicketView(IEventPlatformFactory eventPlatformFactory)
        {
            this.InitializeComponent();
            // The view model keeps a back-reference to this view and becomes the binding source
            // for the XAML. SetServiceEvents is then called once for this instance.
            this.viewModel = new OrderTicketViewModel();
            this.viewModel.view = this;
            this.DataContext = this.viewModel;
            this.viewModel.SetServiceEvents();

            // 訂閱商品選擇重置 訂單預設
            this.changeSymbolPlatform = eventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.ChangeSymbol);


            // 訂閱委託條件設定改變
            this.orderTypeMatrixPlatform = eventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.OrderTypeMatrixEvent);
            // This subscription lasts for the widget's whole life. The symbol-change platform
            // fetched above is only stored here; OnChangeSymbol is subscribed to it later, and
            // only while SyncSymbol is true.
            this.orderTypeMatrixPlatform.Subscribe((msg) =>
            {
               this.OnOrderTypeMatrixUpdate(msg);
            });
        }

        /// 訂單類型矩陣改變
        void OnOrderTypeMatrixUpdate(object obj)
        {
            // The message content is ignored, because any matrix change simply re-fetches the
            // whole matrix. ContextIdle priority queues the fetch after pending normal-priority
            // and rendering work on the UI thread, and errors are logged instead of thrown into
            // the dispatcher.
            this.Dispatcher.BeginInvoke(
            DispatcherPriority.ContextIdle, new ThreadStart(() =>
            {
                try
                {
                    this.viewModel.GetOrderTypeMatrix();
                }
                catch (Exception ex)
                {
                    commonLogs.Error(this, ex);
                }
            })); 
        }

        // 商品選擇
        private void OnChangeSymbol(object obj)
        {
            try
            {
                // Runs only while synced. Unlike OnEventPlatformMessage, it does not filter on
                // this widget's channel, so any SymbolInfoBase published on the change-symbol
                // channel replaces the symbol shown here. Payloads of any other type are ignored.
                var args = obj as EventPlatformArgs;
                if (args != null)
                {
                    var symbolLookupData = args.Args as SymbolInfoBase;
                    if (symbolLookupData != null)
                    {

                        // The platform may call back on any thread, so SetSymbol is queued on the
                        // UI thread, and its errors are logged inside the queued work.
                        this.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            try
                            {
                                this.SetSymbol(symbolLookupData);
                            }
                            catch (Exception ex)
                            {
                                commonLogs.Error(this, ex);
                            }
                        })); 
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// The on event platform message.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        protected override void OnEventPlatformMessage(object obj)
        {
            try
            {
                // The base class handles the message first. This method then reacts only to
                // messages whose Guid equals this widget's channel, which SetOpenParameter
                // assigns.
                base.OnEventPlatformMessage(obj);
                var args = obj as EventPlatformArgs;
                if (args != null && args.Guid == this.channel)
                {
                    var eventPlatformChannel = args.EventPlatformChannel;
                    switch (eventPlatformChannel) // 依 EventType 作處理
                    {
                        case EventPlatformChannelEnum.ReceiveTrackedSymbols:
                            {
                                // Tracked-symbol messages must carry AddNewTabEventPlatformArgs;
                                // any other args type ends the case without action.
                                var arguments = args as AddNewTabEventPlatformArgs;
                                if (arguments == null) 
                                {
                                    break;
                                }
                                // AddType 0 lets the sender choose between new tabs and replacing
                                // this window's symbol. AddType 1 fills this window only when it
                                // has no symbol yet and otherwise opens MDI children. Any other
                                // AddType value does nothing.
                                var addType = arguments.AddType;

                                // 收到訂閱行情成份商品
                                if (addType == 0)
                                {
                                    // 開新分頁 
                                    if (arguments.IsAddNewTab)
                                    {
                                        // With IsAddNewTab set, the current symbol is never
                                        // touched. A single symbol becomes one new tab, and a list
                                        // becomes one tab per entry, in order.
                                        var symbolInfo = args.Args as SymbolInfoBase;
                                        if (symbolInfo != null)
                                        {
                                            this.mdiWindow.AddTab(symbolInfo, string.Empty, true);
                                            break;
                                        }

                                        var symbolInfoList = args.Args as List<SymbolInfoBase>;
                                        if (symbolInfoList != null)
                                        {
                                            for (int i = 0; i < symbolInfoList.Count; i++)
                                            {
                                                this.mdiWindow.AddTab(symbolInfoList[i], string.Empty, true);
                                            }
                                        }
                                        break;
                                    }

                                    // 手動取代目前分頁
                                    // Without IsAddNewTab, a single symbol replaces the one shown
                                    // in this window.
                                    var symbolLookupData = args.Args as SymbolInfoBase;
                                    if (symbolLookupData != null)
                                    {
                                        // Replacing the shown symbol is queued on the UI thread,
                                        // the same way as the other SetSymbol calls here.
                                        this.Dispatcher.BeginInvoke(
                                        DispatcherPriority.Normal, new ThreadStart(() =>
                                        {
                                            try
                                            {
                                                this.SetSymbol(symbolLookupData);
                                            }
                                            catch (Exception ex)
                                            {
                                                commonLogs.Error(this, ex);
                                            }
                                        })); 
                                        break;
                                    }

                                    var symbolList = args.Args as List<SymbolInfoBase>;
                                    if (symbolList == null) break;
                                    // The first list entry replaces this window's symbol and every
                                    // later entry opens a new tab. For example, a list of three
                                    // puts entry 0 here and adds two tabs. Each iteration declares
                                    // its own symbolInfo, so the queued lambda captures entry 0
                                    // and not a later one.
                                    for (int q = 0; q < symbolList.Count; q++)
                                    {
                                        var symbolInfo = symbolList[q];
                                        if (q == 0)
                                        {
                                            this.Dispatcher.BeginInvoke(
                                            DispatcherPriority.Normal, new ThreadStart(() =>
                                            {
                                                try
                                                {
                                                    this.SetSymbol(symbolInfo);
                                                }
                                                catch (Exception ex)
                                                {
                                                    commonLogs.Error(this, ex);
                                                }
                                            })); 
                                        }
                                        else
                                        {
                                            this.mdiWindow.AddTab(symbolList[q], string.Empty, true);
                                        }
                                    }
                                    break;
                                }
                                // Unlike AddType 0, this path never replaces a symbol that is
                                // already shown.
                                if (addType == 1)
                                {

                                    var symbolLookupData = args.Args as SymbolInfoBase;
                                    if (symbolLookupData != null)
                                    {
                                        // 如果沒有商品的情況下, 直接設定本畫面
                                        if (string.IsNullOrEmpty(this.viewModel.Symbol))
                                        {
                                            // The empty-symbol test runs now, but SetSymbol runs
                                            // later on the UI thread.
                                            this.Dispatcher.BeginInvoke(
                                             DispatcherPriority.Normal, new ThreadStart(() =>
                                             {
                                                 try
                                                 {
                                                     this.SetSymbol(symbolLookupData);
                                                 }
                                                 catch (Exception ex)
                                                 {
                                                     commonLogs.Error(this, ex);
                                                 }
                                             }));

                                        }
                                        else
                                        {
                                            // 直接加新tab頁面
                                            this.mdiWindow.AddMdiChild(symbolLookupData, string.Empty);
                                            break;
                                        }
                                        break;
                                    }
                                    var symbolsInfo = args.Args as List<SymbolInfoBase>;
                                    if (symbolsInfo == null) break;
                                    {

                                        // If the window is empty, entry 0 is set here and entries
                                        // 1 and later open MDI children. If a symbol is already
                                        // shown, every entry, including entry 0, opens an MDI
                                        // child. For example, with an empty window and two
                                        // symbols, there is one local set and one new child.
                                        for (int q = 0; q < symbolsInfo.Count; q++)
                                        {
                                            if (q == 0 && string.IsNullOrEmpty(this.viewModel.Symbol))
                                            {
                                                this.Dispatcher.BeginInvoke(
                                                DispatcherPriority.Normal, new ThreadStart(() =>
                                                {
                                                    try
                                                    {
                                                        this.SetSymbol(symbolsInfo[0]);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        commonLogs.Error(this, ex);
                                                    }
                                                })); 
                                            }
                                            else
                                            {
                                                // 直接加新tab頁面
                                                this.mdiWindow.AddMdiChild(symbolsInfo[q], string.Empty);
                                            }
                                        }
                                        break;


                                    }
                                }
                                // Reached by AddType values other than 0 and 1, and by the
                                // single-symbol branch above once its inner break has run.
                                break;
                            }
                        // 更新交易帳號資訊
                        case EventPlatformChannelEnum.RefreshTradingAccount:
                            {
                                // Invoke runs synchronously, so the account data is cleared and
                                // reset before the message handler returns. A null Args clears the
                                // account data and sets no new account. Args of any other type
                                // reach SetAccount as null through the "as" cast.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.viewModel.ClearAccountData();
                                    if (args.Args != null)
                                    {
                                        this.viewModel.SetAccount(args.Args as TradingAccount, this.channel);
                                    }
                                }));

                                break;
                            }

                        // 商品同步設定改變
                        case EventPlatformChannelEnum.SetSyncSymbol:
                            {
                                    var eventArgs = args as SetSyncSymbolEventPlatformArgs;
                                    // SetSyncSymbol messages are ignored while the widget is not
                                    // loaded, so a toggle sent before Loaded or after Unloaded
                                    // does not change the flag.
                                    if (eventArgs != null && isLoaded)
                                    {
                                        this.SyncSymbol = eventArgs.IsSync;

                                        // 註冊商品訂閱
                                        if (this.changeSymbolPlatform != null)
                                        {
                                            // Unsubscribing first means that repeated true
                                            // messages leave a single OnChangeSymbol handler and
                                            // not several. A false message ends with no handler at
                                            // all.
                                            this.changeSymbolPlatform.Unsubscribe(this.OnChangeSymbol);
                                            // 訂閱商品訂閱
                                            if (SyncSymbol)
                                            {
                                                this.changeSymbolPlatform.Subscribe(this.OnChangeSymbol);
                                            }
                                        }
                                    }
                                      break;
                            }
                          
                    }
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        ///     回覆symbolSearch，是否要跟隨商品刷新
        /// </summary>
        private void SendSetSyncSymbolMessageToSymbolSearch()
        {
            // Queued at ContextIdle, so the SyncSymbol value sent is the one at run time, not at
            // call time. The same args object is published on this widget's event platform and
            // passed to the MDI window's title content, and each target is skipped when it is
            // null.
            this.Dispatcher.BeginInvoke(
            DispatcherPriority.ContextIdle, new ThreadStart(() =>
            {
                commonLogs.Debug(this, "[SendSetSyncSymbolMessageToSymbolSearch] symbol=" + viewModel.Symbol + " SyncSymbol=" + SyncSymbol.ToString());
                var e = new SetSyncSymbolEventPlatformArgs(this, channel) { IsSync = this.SyncSymbol };

                if (this.eventPlatform != null)
                {
                    this.eventPlatform.Publish(e);
                }

                if (this.mdiWindow != null)
                {
                    this.mdiWindow.SendMessageToTitleContent(e);
                }
            }));
        }

        /// <summary>
        ///     訖取載入完成
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // isFirstLoad is cleared by the first Loaded event; later loads leave it false.
            if (this.isFirstLoad)
            {
                this.isFirstLoad = false;
            }

            // Setting isLoaded before anything else lets SetSyncSymbol messages take effect and
            // lets SetSymbol apply symbols to the base widget at once.
            this.isLoaded = true;
            this.SendSetSyncSymbolMessageToSymbolSearch();

            // A symbol set before loading skipped base.ApplySymbol in SetSymbol, so it is applied
            // here in its ConvertToHOT form when the widget appears.
            if (!string.IsNullOrEmpty(viewModel.Symbol))
            {
                base.ApplySymbol(OrderTicketModule.SymbolInfoService.GetSymbolInfo(viewModel.ConvertToHOT(viewModel.Symbol)));
            }
        }

        /// <summary>
        ///     卸載
        /// </summary>
        /// <param name="sender">事件來源</param>
        /// <param name="e">事件參數</param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // While unloaded, SetSyncSymbol messages are dropped and SetSymbol skips
            // base.ApplySymbol until the next Loaded event.
            this.isLoaded = false;
        }

        /// <summary>
        ///     The btn_qty down_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_qtyDown_Click(object sender, RoutedEventArgs e)
        {
            // The quantity buttons pass a step of -1 or +1; the view model applies the step and
            // any limits.
            this.viewModel.ChangeQty(-1);
        }

        /// <summary>
        ///     The btn_qty up_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_qtyUp_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.ChangeQty(1);
        }

        /// <summary>
        /// The is text allowed_ int.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool IsTextAllowed_Int(string text)
        {
            // The pattern matches any run of characters other than digits and the minus sign, so
            // the text is allowed only when no such run is found. For example, "7" and "-" pass
            // and "a" fails. An empty string has no match and is allowed.
            var regex = new Regex("[^0-9-]+"); // 此為不可輸入的字元
            return !regex.IsMatch(text); // 比對不可輸入的字元是否有在輸入的字串中
        }

        /// <summary>
        /// Same test as IsTextAllowed_Int with the decimal point added to the allowed characters,
        /// so "3.5" and "-" pass and "," fails.
        /// </summary>
        private static bool IsTextAllowed_Num(string text)
        {
            var regex = new Regex("[^0-9.-]+"); // 此為不可輸入的字元
            return !regex.IsMatch(text); // 比對不可輸入的字元是否有在輸入的字串中
        }

        /// <summary>
        /// The is text allowed_ pos num.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool IsTextAllowed_PosNum(string text)
        {
            var regex = new Regex("[^0-9.]+"); // 此為不可輸入的字元
            return !regex.IsMatch(text); // 比對不可輸入的字元是否有在輸入的字串中
        }

        /// <summary>
        /// The is text allowed_ pos int.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool IsTextAllowed_PosInt(string text)
        {
            // Digits only: "12" passes, while "-" and "." fail. This is the filter used for the
            // quantity box.
            var regex = new Regex("[^0-9]+"); // 此為不可輸入的字元
            return !regex.IsMatch(text); // 比對不可輸入的字元是否有在輸入的字串中
        }

        /// <summary>
        /// The text box_qty_ preview text input.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void textBox_qty_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput carries only the newly typed text, not the whole box content.
            // Setting Handled to true keeps that text from reaching the TextBox.
            e.Handled = !IsTextAllowed_PosInt(e.Text);
        }

        /// <summary>
        /// The text box_price_ preview text input.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void textBox_price_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(viewModel.Symbol))
            {
                // Symbols containing "TC.F2" or "TC.O2" also accept the minus sign in the price
                // box. All other symbols, and a ticket with no symbol, accept only digits and the
                // decimal point.
                if (viewModel.Symbol.Contains("TC.F2") || viewModel.Symbol.Contains("TC.O2"))
                {
                    e.Handled = !IsTextAllowed_Num(e.Text);
                    return;
                }
                e.Handled = !IsTextAllowed_PosNum(e.Text);
                return;
            }
            e.Handled = !IsTextAllowed_PosNum(e.Text);
        }

        /// <summary>
        /// The btn_price down_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_priceDown_Click(object sender, RoutedEventArgs e)
        {
            // The price buttons pass a step of -1 or +1 to ChangePrice. The second pair below does
            // the same for ChangePrice2.
            this.viewModel.ChangePrice(-1);
        }

        /// <summary>
        /// The btn_price up_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_priceUp_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.ChangePrice(1);
        }

        /// <summary>
        /// The btn_price down_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_priceDown2_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.ChangePrice2(-1);
        }

        /// <summary>
        /// The btn_price up_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_priceUp2_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.ChangePrice2(1);
        }

        /// <summary>
        /// The border_bid_ mouse left button up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void border_bid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The bid box passes 0 to SetPrice, the trading-price box passes 1 and the ask box
            // passes 2. The view model decides which price each code copies.
            this.viewModel.SetPrice(0);
        }

        /// <summary>
        /// The border_trading price_ mouse left button up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void border_tradingPrice_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.viewModel.SetPrice(1);
        }

        /// <summary>
        /// The border_ask_ mouse left button up.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void border_ask_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.viewModel.SetPrice(2);
        }

        /// <summary>
        /// The btn_buy_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_buy_Click(object sender, RoutedEventArgs e)
        {
            // NewOrder receives 1 for the buy button and 2 for the sell button.
            this.viewModel.NewOrder(1);
        }

        /// <summary>
        /// The btn_sell_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_sell_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.NewOrder(2);
        }

        private void btn_closeNetQty_Click(object sender, RoutedEventArgs e)
        {
            // Closing the net position is handled entirely by the view model.
            this.viewModel.CloseNetPosition();
        }

        #region 下單畫面存版

        /// <summary>
        /// Holds the raw string last given to SetSettingString. It is stored before parsing, so it
        /// is kept even when parsing fails.
        /// </summary>
        string settingString = "";

        /// <summary>
        ///     回傳目前設定
        /// </summary>
        /// <returns>The <see cref="string" />.</returns>
        public override string GetSettingString()
        {
            // On any exception the result stays empty, so a failed save returns "" and never
            // partial JSON.
            String result = "";
            try
            {
                // A ticket with no symbol yet has no Tag; it is saved as an empty string.
                var setting = new JObject
                {
                    ["Tag"] = this.Tag == null ? "" : this.Tag.ToString()
                };
                var symbol = this.viewModel.Symbol == null ? "" : this.viewModel.Symbol;
                // The saved symbol uses the ConvertToHOT form; SetSettingString converts it again
                // before looking it up.
                symbol = this.viewModel.ConvertToHOT(symbol);
                setting["Symbol"] = symbol;
                setting["Account"] = this.viewModel.SelectTradingAccount == null ? "" : this.viewModel.SelectTradingAccount.ToString();
 
                // SyncSymbol is stored as the string "1" or "0", and SetSettingString restores
                // only those two values. The whole object is written on one line without
                // indentation.
                setting["SyncSymbol"] = this.SyncSymbol ? "1" : "0";
                result = setting.ToString(Formatting.None);

            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
            return result;
        }

        /// <summary>
        /// 設定傳入參數
        /// </summary>
        /// <param name="setting">The setting.</param>
        public override void SetSettingString(string setting)
        {
            settingString = setting;
            try
            {
                // A setting that parses to something other than a JSON object leaves
                // settingJObject null. The first indexer then throws, and the inner catch logs the
                // error.
                var settingJObject = JsonConvert.DeserializeObject(setting) as JObject;
                try
                {
                    if (settingJObject["Tag"] != null)
                    {
                        this.Tag = settingJObject["Tag"].ToString();                        
                    }               

                    // When the saved symbol resolves, SetSymbol shows it. When it does not
                    // resolve, or no Symbol key exists, the MDI window shows its search mask.
                    // m_symbol is kept in both cases, so OnSymbolClassificationsUpdate can retry
                    // the lookup.
                    if (settingJObject["Symbol"] != null)
                    {
                        this.m_symbol = settingJObject["Symbol"].ToString();
                        this.m_symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(viewModel.ConvertToHOT(this.m_symbol));
                        if (this.m_symbolInfo != null)
                        {
                            this.SetSymbol(this.m_symbolInfo);
                        }
                        else
                        {
                            this.mdiWindow.ShowSearchMask();
                        }
                    }
                    else
                    {
                        this.mdiWindow.ShowSearchMask();
                    }

                    // Values other than "1" and "0" leave the flag unchanged. A true flag then
                    // subscribes OnChangeSymbol without unsubscribing first.
                    if (settingJObject["SyncSymbol"] != null)
                    {
                        var sync = settingJObject["SyncSymbol"].ToString();
                        if (sync == "1")
                        {
                            this.SyncSymbol = true;
                        }
                        else if (sync == "0")
                        {
                            this.SyncSymbol = false;
                        }
                    }

                    // 註冊商品訂閱
                    if (SyncSymbol && this.changeSymbolPlatform != null)
                    {                  
                        // 訂閱商品訂閱
                        this.changeSymbolPlatform.Subscribe(this.OnChangeSymbol);
                    }
                }
                catch (Exception ex)
                {
                    commonLogs.Error(this, ex);
                }
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }

        /// <summary>
        /// 刪除全部委託按鈕
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btn_cancelAll_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling all orders and cancelling one order are both done by the view model.
            this.viewModel.CancelAll();
        }

        /// <summary>
        /// 刪除最前面委託
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btn_cancelLast_Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.CancelLast();
        }

        #endregion

        /// <summary>
        /// The set open parameter.
        /// </summary>
        /// <param name="openWidgetEventPlatformArgs">
        /// The open widget event platform args.
        /// </param>
        public override void SetOpenParameter(OpenWidgetEventPlatformArgs openWidgetEventPlatformArgs)
        {
            
            base.SetOpenParameter(openWidgetEventPlatformArgs);

            // Assigning the channel here is what lets OnEventPlatformMessage accept messages
            // addressed to this widget. Until then, messages with another Guid are dropped.
            this.channel = openWidgetEventPlatformArgs.Guid;
            //  一般視窗進來傳入同步商品在這裡做SyncSymbol
            this.SyncSymbol = openWidgetEventPlatformArgs.SyncSymbol;
            string brokerId = openWidgetEventPlatformArgs.BrokerId;
            string accountId = openWidgetEventPlatformArgs.AccountId;

            // Empty broker or account ids in the open parameters do not overwrite values that are
            // already held.
            if (!string.IsNullOrEmpty(brokerId))
            {
                m_broker = brokerId;
            }
            if (!string.IsNullOrEmpty(accountId))
            {
                m_account = accountId;
            }

            // 註冊商品訂閱
            if (this.SyncSymbol && this.changeSymbolPlatform != null)
            {
                // 訂閱商品訂閱
                this.changeSymbolPlatform.Subscribe(this.OnChangeSymbol);
            }

            // Announces the sync flag to the symbol search, then applies the inherited symbolInfo
            // field. SetSymbol returns at once when that field is null.
            this.SendSetSyncSymbolMessageToSymbolSearch();
            this.SetSymbol(this.symbolInfo);

        }

        /// <summary>
        /// 設定新一個分頁的時候繼承的初始參數
        /// </summary>
        /// <param name="mdiWindow">The multiple document interface.</param>
        /// <param name="parameter">The parameter.</param>
        public override void SetNewTabParameter(IMdiWindow mdiWindow, object parameter)
        {
            // Only a SymbolInfoBase parameter sets this tab's symbol, queued on the UI thread; any
            // other parameter is ignored.
            var symbolLookupData = parameter as SymbolInfoBase;
            if (symbolLookupData != null)
            {

                this.Dispatcher.BeginInvoke(
                 DispatcherPriority.Normal, new ThreadStart(() =>
                 {
                     try
                     {
                         this.SetSymbol(symbolLookupData);
                     }
                     catch (Exception ex)
                     {
                         commonLogs.Error(this, ex);
                     }
                 }));
            }
        }



        private bool isFirstLoad = true;

        //交易帳號修改值只能從主鍵盤修改, 此處修改值丟給viewModel處理
        public void SetAccount(TradingAccount account)
        {
            // Null accounts are logged and ignored; a non-null account goes to
            // ApplyTradingAccount.
            commonLogs.Debug(this, "[SetAccount] account=" + account);
            if (account != null)
            {
                this.ApplyTradingAccount(account);
                
            }

        }

        public void ChangeTextBySymbol()
        {
            if (!string.IsNullOrEmpty(viewModel.Symbol))
            {
                // Symbols starting with "TC.S" use the k04.1 and k05.1 resources for the two
                // labels, and all other symbols use k04 and k05. The second argument is the
                // fallback text. An empty symbol leaves both labels unchanged.
                if (viewModel.Symbol.StartsWith("TC.S"))
                {
                    this.text_canBuy.Text = I4Framework.Func.GetResource("OrderTicket.k04.1", "可买").ToString();
                    this.text_canSell.Text = I4Framework.Func.GetResource("OrderTicket.k05.1", "可卖").ToString();
                }
                else
                {
                    this.text_canBuy.Text = I4Framework.Func.GetResource("OrderTicket.k04", "可买开").ToString();
                    this.text_canSell.Text = I4Framework.Func.GetResource("OrderTicket.k05", "可卖开").ToString();
                }
            };
        }   
        //設定商品，將symbol傳給viewModel，symbolInfo資料傳進來
        public void SetSymbol(SymbolInfoBase symbolLookupData)
        {
            try
            {
                // A null input or an empty Symbol leaves the ticket unchanged.
                if (symbolLookupData == null)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(symbolLookupData.Symbol))
                {
                    // 產品要求自動把TC視窗商商品代號轉成顯示ＯＥ的投資組合商品代號
                    var tcSymbolString = this.viewModel.ConvertFromHOT(symbolLookupData.Symbol);

                    // Returns without clearing anything when the incoming symbol matches the
                    // current one either as given or after ConvertFromHOT, so re-selecting the
                    // same product keeps the entered data.
                    if (this.viewModel.Symbol == symbolLookupData.Symbol || this.viewModel.Symbol == tcSymbolString)
                    {
                        return;
                    }

                    // 先清商品資料，再清整個帳號資料
                    this.viewModel.ClearSymbolData();
                    // Symbol data is cleared before account data, and both are cleared before the
                    // new symbol is stored, so no old values remain for the new symbol.
                    this.viewModel.ClearAccountData();

                    // 更新商品
                    this.viewModel.Symbol = symbolLookupData.Symbol;

                    // Before Loaded, base.ApplySymbol is skipped and UserControl_Loaded applies
                    // the symbol later.
                    if (this.isLoaded)
                    {
                        base.ApplySymbol(OrderTicketModule.SymbolInfoService.GetSymbolInfo(viewModel.ConvertToHOT(viewModel.Symbol)));
                    }
                    // This lookup uses the symbol as stored, while the base call above uses its
                    // ConvertToHOT form. The Tag shows the symbol's Name, or the symbol code when
                    // Name is empty, and it is updated through a queued UI call.
                    var symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(this.viewModel.Symbol);
                    if (symbolInfo != null)
                    {
                        this.Dispatcher.BeginInvoke(
                        DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            if (!string.IsNullOrEmpty(symbolInfo.Name))
                            {
                                this.Tag = symbolInfo.Name;
                            }
                            else
                            {
                                this.Tag = symbolInfo.Symbol;
                            }
                        }));
                    };

                    // After the switch, the position is queried and trade preferences are loaded
                    // for the new symbol, and the search mask is hidden when an MDI window exists.
                    this.viewModel.QueryPosition();


                    // 取商品偏好設定(下語言會重新取)
                    this.viewModel.GetTradePreferenceSetting(this.viewModel.Symbol,true, true);
                    

                    if (mdiWindow != null)
                    {
                        mdiWindow.HideSearchMask();
                    }
                }     
            }
            catch (Exception ex)
            {
                commonLogs.Error(this, ex);
            }
        }


        private void btn_test_Click(object sender, RoutedEventArgs e)
        {
            
            // Publishes an add-new-tab request on the AddOrderTicketRelateSymbol channel, carrying
            // the OrderInformationAddItem menu item, marked topmost and naming this MDI window as
            // its source.
            var arg = new OpenAddNewTabWidgetEventPlatformArgs(this, channel);
            arg.SetChannel(EventPlatformChannelEnum.AddOrderTicketRelateSymbol);
            arg.Args = MenuGroupItems.OrderInformationAddItem;
            arg.IsTopmost = true;
            arg.From = mdiWindow;

            EventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.AddOrderTicketRelateSymbol)
                           .Publish(arg);
        }

        public void OnSymbolClassificationsUpdate()
        {
            // Retries only when saved settings named a symbol whose lookup failed. A second
            // failure leaves m_symbolInfo null, and SetSymbol ignores the null.
            if (m_symbolInfo == null && !string.IsNullOrEmpty(m_symbol))
            {
                m_symbolInfo = OrderTicketModule.SymbolInfoService.GetSymbolInfo(viewModel.ConvertToHOT(m_symbol));
                this.SetSymbol(this.m_symbolInfo);
            }
        }

        private void btn_reload_Click(object sender, RoutedEventArgs e)
        {
            // Passes true to QueryCanOpenVolume to reload the volume that can be opened.
            this.viewModel.QueryCanOpenVolume(true);
        }
    }
}
