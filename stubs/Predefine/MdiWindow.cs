// Stand-in for the host platform's MDI window (assembly Predefine): a plain window whose tabs hold
// widgets of one channel, with a symbol picker for the search mask and the sync state in the title.
namespace Puzzle.Predefine.Host
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using Puzzle.Predefine.Domains;
    using Puzzle.Predefine.Domains.Services;
    using Puzzle.Predefine.Enum;
    using Puzzle.Predefine.Interfaces;

    public class MdiWindow : Window, IMdiWindow
    {
        private readonly Func<SimpleSymbolWidget> createWidget;

        private readonly SymbolInfoService symbolInfoService;

        private readonly ComboBox searchMask = new ComboBox { DisplayMemberPath = "Symbol", Visibility = Visibility.Collapsed };

        private readonly TabControl tabs = new TabControl();

        private bool isSync;

        /// <param name="createWidget">Creates another widget for a new tab.</param>
        /// <param name="symbolInfoService">The symbols the search mask offers.</param>
        public MdiWindow(Func<SimpleSymbolWidget> createWidget, SymbolInfoService symbolInfoService)
        {
            this.createWidget = createWidget;
            this.symbolInfoService = symbolInfoService;
            this.Title = "Order ticket";
            this.Width = 360;
            this.Height = 480;
            var panel = new DockPanel();
            DockPanel.SetDock(this.searchMask, Dock.Top);
            panel.Children.Add(this.searchMask);
            panel.Children.Add(this.tabs);
            this.Content = panel;
            this.searchMask.SelectionChanged += this.SearchMask_SelectionChanged;
        }

        /// <summary>
        ///     The channel of every widget in this window.
        /// </summary>
        public Guid Channel { get; } = Guid.NewGuid();

        /// <summary>
        ///     Holds a widget in a tab whose header is the widget's Tag (the title until it has one).
        /// </summary>
        public void AddWidget(SimpleSymbolWidget widget, string title, bool isSelected)
        {
            var tab = new TabItem { Content = widget, IsSelected = isSelected };
            tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Tag") { Source = widget, TargetNullValue = title });
            this.tabs.Items.Add(tab);
        }

        public void AddTab(SymbolInfoBase symbolInfo, string title, bool isSelected)
        {
            var widget = this.createWidget();
            this.AddWidget(widget, title, isSelected);
            widget.SetOpenParameter(new OpenWidgetEventPlatformArgs(this, this.Channel) { SyncSymbol = this.isSync, From = this });
            widget.SetNewTabParameter(this, symbolInfo);
        }

        public void AddMdiChild(SymbolInfoBase symbolInfo, string title)
        {
            var child = new MdiWindow(this.createWidget, this.symbolInfoService);
            child.AddTab(symbolInfo, title, true);
            child.Show();
        }

        public void ShowSearchMask()
        {
            this.searchMask.ItemsSource = this.symbolInfoService.Symbols;
            this.searchMask.Visibility = Visibility.Visible;
        }

        public void HideSearchMask()
        {
            this.searchMask.Visibility = Visibility.Collapsed;
        }

        public void SendMessageToTitleContent(EventPlatformArgs args)
        {
            var syncArgs = args as SetSyncSymbolEventPlatformArgs;
            if (syncArgs != null)
            {
                this.isSync = syncArgs.IsSync;
                this.Title = this.isSync ? "Order ticket (symbol sync on)" : "Order ticket (symbol sync off)";
            }
        }

        /// <summary>
        ///     The picked symbol goes to this window's widgets.
        /// </summary>
        private void SearchMask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var symbolInfo = this.searchMask.SelectedItem as SymbolInfoBase;
            if (symbolInfo != null)
            {
                var args = new AddNewTabEventPlatformArgs(this, this.Channel) { AddType = 0, Args = symbolInfo };
                SimpleSymbolWidget.EventPlatformFactory.FetchEventPlatform(EventPlatformChannelEnum.WidgetMessage).Publish(args);
            }
        }
    }
}
