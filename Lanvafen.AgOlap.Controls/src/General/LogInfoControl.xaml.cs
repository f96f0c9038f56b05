/*
 * Shows log text in a rich text box, trimmed to a chosen number of recent entries. Initialize must
 * be called once after construction: it wires the get and clear buttons and adds a split button
 * whose menu sets the entry count. Clicking get raises NeedGetLog. SetInfo takes log text, splits
 * it into entries, rebuilds the document with one paragraph per kept entry and clears IsBusy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;

namespace Lanvafen.AgOlap.Controls.General
{
    public partial class LogInfoControl : UserControl
    {
        private SplitButton menuButton;
        /// <summary>
        /// Number of entries SetInfo keeps; -1 means all. Starts at 5 to match the split button's
        /// first caption.
        /// </summary>
        private int lastCount = 5;

        public event EventHandler NeedGetLog;

        public LogInfoControl()
        {
            InitializeComponent();
        }

        public void Initialize()
        {
            // Calling Initialize twice attaches these handlers twice and adds a second split
            // button.
            btnGetLog.Click += btnGetLog_Click;
            btnClearLog.Click += btnClearLog_Click;

            btnGetLog.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnBtnLeftButtonDown), true);
            CreateUI();
        }
        private void CreateUI()
        {
            // Each menu item changes both the button text and lastCount; the new count applies
            // from the next SetInfo call, and the text already shown is not filtered again.
            menuButton = new SplitButton()
            {
                Content = "Show last 5",
                Margin = new Thickness(5, 0, 0, 0),
                Height = 18
            };

            var menu = new DropDownMenu();
            var mnu1 = new MenuItem { Header = "Show last 5", Command = RegisterCommand(new RelayCommand(Set5Count)) };
            menu.Items.Add(mnu1);
            var mnu2 = new MenuItem { Header = "Show last 10", Command = RegisterCommand(new RelayCommand(Set10Count)) };
            menu.Items.Add(mnu2);
            var mnu3 = new MenuItem { Header = "Show last 50", Command = RegisterCommand(new RelayCommand(Set50Count)) };
            menu.Items.Add(mnu3);
            var mnu4 = new MenuItem { Header = "Show all", Command = RegisterCommand(new RelayCommand(SetAllCount)) };
            menu.Items.Add(mnu4);

            menuButton.DropDownControl = menu;

            stPanel.Children.Add(menuButton);
        }
        private void Set5Count()
        {
            menuButton.Content = "Show last 5";
            lastCount = 5;
        }
        private void Set10Count()
        {
            menuButton.Content = "Show last 10";
            lastCount = 10;
        }
        private void Set50Count()
        {
            menuButton.Content = "Show last 50";
            lastCount = 50;
        }
        private void SetAllCount()
        {
            menuButton.Content = "Show all";
            lastCount = -1;
        }

        private T RegisterCommand<T>(T command) where T : ICommand
        {
            return command;
        }

        void btnClearLog_Click(object sender, RoutedEventArgs e)
        {
            // Clears only what is displayed.
            rtbInfo.Document.Blocks.Clear();
        }
        private void OnBtnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        void btnGetLog_Click(object sender, RoutedEventArgs e)
        {
            OnNeedGetLog();
        }
        protected virtual void OnNeedGetLog()
        {
            var handler = NeedGetLog;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public bool m_IsBusy = false;
        public bool IsBusy
        {
            get
            {
                return m_IsBusy;
            }
            set
            {
                // Visibility follows the flag through the ToVisibility extension; SetInfo sets it
                // false when it finishes.
                busyControl.Visibility = value.ToVisibility();
                m_IsBusy = value;
            }
        }
        public void SetInfo(string info)
        {
            // Each run of the long separator becomes a '|' so Split can cut the text into entries.
            info = info.Replace("*********************************************************************************************************************************", "|");
            var iphrase = info.Split('|');
            var log = new List<string>();
            // A count of zero or less, as set by Show all, takes every entry.
            int count = lastCount > 0 ? lastCount : iphrase.Length;
            int imax = 1;
            foreach (var p in iphrase)
            {
                // Keeps entries whose 1-based position imax is at least the entry count minus
                // count: with 10 entries and count 5 that is positions 5 through 10, and with
                // count at or above the entry count every entry passes.
                if (imax >= iphrase.Length - count)
                {
                    log.Add(p);
                }
                imax++; 
            }
            // Old paragraphs are cleared first, so each call replaces the display.
            rtbInfo.Document.Blocks.Clear();
            foreach (var s in log)
            {
                var run = new Run { Text = s };
                var para = new Paragraph();
                para.Inlines.Add(run);
                rtbInfo.Document.Blocks.Add(para);
            }
            IsBusy = false;
        }
    }
}
