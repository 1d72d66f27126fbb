// Stand-in for the host platform's widget base class (assembly Predefine): a widget that shows
// one symbol, listens to the widgets' event platform and is opened, saved and restored by the host.
namespace Puzzle.Predefine.Domains
{
    using System;
    using System.Windows.Controls;

    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Interfaces;

    public class SimpleSymbolWidget : UserControl
    {
        /// <summary>
        ///     The channel of the window this widget lives in.
        /// </summary>
        protected Guid channel;

        protected IMdiWindow mdiWindow;

        /// <summary>
        ///     The platform that carries the messages for widgets.
        /// </summary>
        protected IEventPlatform eventPlatform;

        protected SymbolInfoBase symbolInfo;

        public SimpleSymbolWidget()
        {
            this.eventPlatform = EventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.WidgetMessage);
            this.eventPlatform.Subscribe(this.OnEventPlatformMessage);
        }

        /// <summary>
        ///     Given by the host before any widget is created.
        /// </summary>
        public static IEventPlatformFactory EventPlatformFactory { get; set; }

        public virtual string GetSettingString()
        {
            return string.Empty;
        }

        public virtual void SetSettingString(string setting)
        {
            // The base widget keeps no setting of its own.
        }

        public virtual void SetOpenParameter(OpenWidgetEventPlatformArgs openWidgetEventPlatformArgs)
        {
            this.mdiWindow = openWidgetEventPlatformArgs.From;
            this.symbolInfo = openWidgetEventPlatformArgs.Args as SymbolInfoBase;
        }

        public virtual void SetNewTabParameter(IMdiWindow mdiWindow, object parameter)
        {
            this.mdiWindow = mdiWindow;
        }

        protected virtual void OnEventPlatformMessage(object obj)
        {
            // The base widget handles no message of its own.
        }

        protected void ApplySymbol(SymbolInfoBase symbol)
        {
            this.symbolInfo = symbol;
        }

        /// <summary>
        ///     Announces the account to every widget of this widget's channel.
        /// </summary>
        protected void ApplyTradingAccount(TradingAccount account)
        {
            var args = new EventPlatformArgs(this, this.channel) { Args = account };
            args.SetChannel(EventPlatformChannelEnum.RefreshTradingAccount);
            this.eventPlatform.Publish(args);
        }
    }
}
