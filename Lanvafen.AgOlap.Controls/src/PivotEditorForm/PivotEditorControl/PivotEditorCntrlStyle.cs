/*
 * Holds the pivot editor's brushes for editable, read-only and changed cells and for members, and
 * raises PropertyChanged with the property name on every set so that bound views refresh. The
 * brush properties are hidden from XmlSerializer. Each one instead travels as a string surrogate
 * attribute, converted by StringSolidColorBrushConverter when read and by
 * SolidColorBrushStringConverter when written. Because every surrogate setter assigns through its
 * brush property, loading from XML raises the same change notifications as setting a brush in
 * code.
 */
using System.ComponentModel;
using System.Windows.Media;
using System.Xml.Serialization;
using garsaNex.XamlCore.Converters;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorCntrlStyle : INotifyPropertyChanged
    {
        /// <summary>
        /// Each default brush is built from a color string when the field is initialized. A new
        /// instance, including one created by XmlSerializer, starts with all four brushes set, and
        /// any attribute missing from the XML keeps its default.
        /// </summary>
        private SolidColorBrush _cellEditableBrush = StringSolidColorBrushConverter.ConvertString("#FFFFFFE1");

        /// <summary>
        /// The serializer skips the brush itself; CellEditableBrushSurrogate carries its value as a
        /// string instead.
        /// </summary>
        [XmlIgnore]
        public SolidColorBrush CellEditableBrush
        {
            get { return _cellEditableBrush; }
            set
            {
                // Nothing is compared before assigning, so setting the same brush again still
                // raises PropertyChanged, and null is stored as given.
                _cellEditableBrush = value;
                OnPropertyChanged("CellEditableBrush");
            }
        }

        private SolidColorBrush _cellReadonlyBrush = StringSolidColorBrushConverter.ConvertString("#FFFFFFFF");
        [XmlIgnore]
        public SolidColorBrush CellReadonlyBrush
        {
            get { return _cellReadonlyBrush; }
            set
            {
                _cellReadonlyBrush = value;
                OnPropertyChanged("CellReadonlyBrush");
            }
        }


        private SolidColorBrush _cellChangedBrush = StringSolidColorBrushConverter.ConvertString("#FFC5EECD");
        [XmlIgnore]
        public SolidColorBrush CellChangedBrush
        {
            get { return _cellChangedBrush; }
            set
            {
                _cellChangedBrush = value;
                OnPropertyChanged("CellChangedBrush");
            }
        }

        #region CellEditableBrush

        /// <summary>
        /// The attribute takes the brush property's name rather than the surrogate's, so the XML
        /// reads CellEditableBrush="..." while the CLR property is the surrogate.
        /// </summary>
        [XmlAttribute("CellEditableBrush")]
        public string CellEditableBrushSurrogate
        {
            get { return SolidColorBrushStringConverter.ConvertBrush(this.CellEditableBrush); }
            // The value goes through the brush setter rather than the field, so PropertyChanged
            // fires during deserialization too.
            set { this.CellEditableBrush = StringSolidColorBrushConverter.ConvertString(value); }
        }
        #endregion

        #region CellReadonlyBrush

        [XmlAttribute("CellReadonlyBrush")]
        public string CellReadonlyBrushSurrogate
        {
            get { return SolidColorBrushStringConverter.ConvertBrush(this.CellReadonlyBrush); }
            set { this.CellReadonlyBrush = StringSolidColorBrushConverter.ConvertString(value); }
        }
        #endregion

        #region CellChangedBrush

        [XmlAttribute("CellChangedBrush")]
        public string CellChangedBrushSurrogate
        {
            get { return SolidColorBrushStringConverter.ConvertBrush(this.CellChangedBrush); }
            set { this.CellChangedBrush = StringSolidColorBrushConverter.ConvertString(value); }
        }
        #endregion


        private SolidColorBrush _memberBrush = StringSolidColorBrushConverter.ConvertString("#FFFFFFFF");
        [XmlIgnore]
        public SolidColorBrush MemberBrush
        {
            get { return _memberBrush; }
            set
            {
                _memberBrush = value;
                OnPropertyChanged("MemberBrush");
            }
        }

        #region MemberBrush

        [XmlAttribute("MemberBrush")]
        public string MemberBrushSurrogate
        {
            get { return SolidColorBrushStringConverter.ConvertBrush(this.MemberBrush); }
            set { this.MemberBrush = StringSolidColorBrushConverter.ConvertString(value); }
        }
        #endregion




        #region INotifyPropertyChangedMembers

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region Helper methods

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot leave a null delegate to be invoked.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
