// Stand-in for the host's part of the start: it fills the host's services with a little data,
// creates the module and opens one MDI window with one order ticket, restoring the saved layout.
namespace OrderTicket.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;

    using Puzzle.Predefine.Domains;
    using Puzzle.Predefine.Domains.Services;
    using Puzzle.Predefine.Domains.Services.Order;
    using Puzzle.Predefine.Host;

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application();
            var eventPlatformFactory = new EventPlatformFactory();
            // The factory is static on SimpleSymbolWidget, and MdiWindow's search mask publishes
            // through it, so it is set before any window exists. The same instance also goes to
            // the trade settings and the module, so every part shares one platform per channel.
            SimpleSymbolWidget.EventPlatformFactory = eventPlatformFactory;

            var symbolInfoService = new SymbolInfoService();
            // The alias map lets GetSymbolInfo answer the HOT code with the contract it stands
            // for. The ticket's ConvertFromHOT reads that answer back as the contract's code.
            symbolInfoService.LoadSymbols(
                new[]
                {
                    new SymbolInfoBase { Symbol = "TC.F.CFFEX.IF.202701", Name = "沪深300 2701", TickSize = 0.2m, Margin = 150000m },
                    new SymbolInfoBase { Symbol = "TC.S.SSE.600000", Name = "浦发银行", TickSize = 0.01m, Margin = 1000m },
                    new SymbolInfoBase { Symbol = "TC.F2.CFFEX.IF.202701-202702", Name = "沪深300 2701/2702", TickSize = 0.2m, Margin = 60000m },
                },
                new Dictionary<string, string> { ["TC.F.CFFEX.IF.HOT"] = "TC.F.CFFEX.IF.202701" });

            var quoteService = new QuoteService();
            quoteService.SetQuote(new Quote { Symbol = "TC.F.CFFEX.IF.202701", Bid = 3850.2m, Last = 3850.4m, Ask = 3850.6m });
            quoteService.SetQuote(new Quote { Symbol = "TC.S.SSE.600000", Bid = 9.85m, Last = 9.86m, Ask = 9.87m });
            // A spread can be priced below zero, and stepping still just adds ticks: -12.2 moved
            // up one 0.2 tick reads -12.0.
            quoteService.SetQuote(new Quote { Symbol = "TC.F2.CFFEX.IF.202701-202702", Bid = -12.4m, Last = -12.2m, Ask = -12m });

            var tradeSettingService = new TradeSettingService(eventPlatformFactory);
            // For each order type, the first IsDefault entry is the time in force picked first.
            // Choosing Limit offers ROD and IOC with ROD picked, while StopLimit offers only ROD
            // and shows the second price. DefaultPriceSource 1 makes SetPrice copy the last price.
            tradeSettingService.SetTradePreference(string.Empty, new TradePreference
            {
                DefaultQty = 1,
                DefaultPriceSource = 1,
                OrderTypeMatrix =
                {
                    new OrderTypeMatrixItem { OrderType = OrderType.Limit, TimeInForce = TimeInForce.ROD, IsDefault = true },
                    new OrderTypeMatrixItem { OrderType = OrderType.Limit, TimeInForce = TimeInForce.IOC },
                    new OrderTypeMatrixItem { OrderType = OrderType.Market, TimeInForce = TimeInForce.IOC, IsDefault = true },
                    new OrderTypeMatrixItem { OrderType = OrderType.Market, TimeInForce = TimeInForce.FOK },
                    new OrderTypeMatrixItem { OrderType = OrderType.StopLimit, TimeInForce = TimeInForce.ROD },
                },
            });

            var tradingService = new TradingService();
            // The module copies the log and services into static properties that the view model
            // reads, so it is built before CreateView is first called.
            var module = new OrderTicketModule(eventPlatformFactory, new ConsoleLogs(), symbolInfoService, quoteService, tradingService, tradeSettingService);

            // The window calls CreateView again for each tab it adds, including the tabs of the
            // child windows it opens.
            var window = new MdiWindow(module.CreateView, symbolInfoService);
            var ticket = module.CreateView();
            window.AddWidget(ticket, string.Empty, true);
            var layoutFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.json");
            var hasLayout = File.Exists(layoutFile);
            // Without a saved layout the ticket opens on the HOT alias's contract. With one, Args
            // stays null and the saved settings, applied just after, set the ticket up instead.
            ticket.SetOpenParameter(new OpenWidgetEventPlatformArgs(window, window.Channel)
            {
                SyncSymbol = true,
                BrokerId = "8888",
                AccountId = "000001",
                From = window,
                Args = hasLayout ? null : symbolInfoService.GetSymbolInfo("TC.F.CFFEX.IF.HOT"),
            });
            if (hasLayout)
            {
                ticket.SetSettingString(File.ReadAllText(layoutFile));
            }

            // As a login would, after the ticket is open: it takes its account from the ids it was opened with.
            tradingService.LoadAccounts(new[]
            {
                new TradingAccount { BrokerId = "8888", AccountId = "000001", AvailableFunds = 1000000m, NetPositions = { ["TC.F.CFFEX.IF.202701"] = 2 } },
                new TradingAccount { BrokerId = "8888", AccountId = "000002", AvailableFunds = 200000m },
            });

            // The ticket's settings overwrite layout.json when the window closes and are read back
            // on the next start.
            window.Closed += (sender, e) => File.WriteAllText(layoutFile, ticket.GetSettingString());
            app.Run(window);
        }
    }
}
