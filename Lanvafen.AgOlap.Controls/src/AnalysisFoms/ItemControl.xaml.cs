/*
 * A list entry showing an icon and caption for a cube hierarchy or level, whose metadata it keeps
 * in Info. Its remove and filter buttons only raise the Remove and Filter events; ItemsList
 * handles both and sets FilteredItemControl when a filter is edited.
 */
namespace Lanvafen.AgOlap.Controls.AnalysisFoms
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lanvafen.AgOlap.Controls.MdxDesigner;
    using Lanvafen.Olap.Core.Metadata;

    public partial class ItemControl : UserControl
    {
        /// <summary>
        /// Icon and Caption are dependency properties so the control's XAML can bind to them. Both
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ItemControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(String), typeof(ItemControl), new PropertyMetadata(null));

        /// <summary>
        /// The values are assigned after InitializeComponent so bindings set up by the XAML pick
        /// them up.
        /// </summary>
        public ItemControl(ImageSource icon, string caption, InfoBase info)
        {
            this.InitializeComponent();
            this.Icon = icon;
            this.Caption = caption;
            this.Info = info;
        }

        public event EventHandler Remove;
        public event EventHandler Filter;

        public ImageSource Icon
        {
            get
            {
                return (ImageSource)this.GetValue(IconProperty);
            }

            set
            {
                this.SetValue(IconProperty, value);
            }
        }

        public string Caption
        {
            get
            {
                return (string)this.GetValue(CaptionProperty);
            }

            set
            {
                this.SetValue(CaptionProperty, value);
            }
        }

        public InfoBase Info { get; set; }

        /// <summary>
        /// Null until ItemsList opens a filter for this item. Each later filter dialog replaces it
        /// with a new area control.
        /// </summary>
        public FilteredItemControl FilteredItemControl { get; set; }

        private void FilterButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.RaiseFilter();
        }

        private void RemoveButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.RaiseRemove();
        }

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void RaiseRemove()
        {
            var handler = this.Remove;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseFilter()
        {
            var handler = this.Filter;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
