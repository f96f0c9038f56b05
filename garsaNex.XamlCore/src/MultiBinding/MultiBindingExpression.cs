/*
 * Computes one value from a chosen subset of named bindings in a binding collection attached to a
 * dependency object, and exposes it as a notifiable Value. The constructor either reads the
 * collection from the data object at once, or waits for a BindingResolver to supply the source
 * object when a source binding or element name is given. Once the collection is known, collection
 * and item change events rerun the converter over the entries whose keys are in bindingNames.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using garsaNex.XamlCore.Theming;

namespace garsaNex.XamlCore.MultiBinding
{
    public class MultiBindingExpression : DependencyObject, INotifyPropertyChanged, IRaiseOnPropertyChanged
    {
        private BindingCollection bindingCollection;
        private readonly List<string> bindingNames;
        private readonly IMultiBindingConverter converter;
        private object value;
        private readonly Type targetValueType;
        private readonly object converterParameter;
        private BindingResolver bindingResolver;

        public MultiBindingExpression(DependencyObject dataObject, List<string> bindingNames, IMultiBindingConverter converter,
            Type targetValueType, object source = null , string sourceName = null, object converterParameter = null)
        {
            this.bindingNames = bindingNames;
            this.converter = converter;
            this.targetValueType = targetValueType;
            this.converterParameter = converterParameter;

            var sourceBinding = source as Binding; 
            // A Binding source takes precedence over sourceName. In both deferred cases the
            // resolved object is used if it is a DependencyObject; otherwise dataObject is used.
            if (sourceBinding != null)
                bindingResolver = new BindingResolver(dataObject, sourceBinding, s => InitBindingCollection(s as DependencyObject ?? dataObject), true);
            else if (sourceName != null)
                bindingResolver = new BindingResolver(dataObject, new Binding() { ElementName = sourceName, BindsDirectlyToSource=true }, s => InitBindingCollection(s as DependencyObject ?? dataObject), true);
            else
                InitBindingCollection(dataObject);

            // Path Source.Value reads Value back through the wrapper, which is given this
            // expression.
            Binding = new Binding("Source.Value") { Source = new SkinnedResourceDictionarySource(this) };
        }

        private void InitBindingCollection(DependencyObject dependencyObject)
        {
            bindingCollection = MultiBinding.GetBindingCollection(dependencyObject);
            bindingCollection.CollectionChanged += OnBindingCollectionChanged;
            bindingCollection.BindingItemChanged += OnBindingItemChanged;
            UpdateValue();

            // Drops the resolver reference once the collection has been obtained; in the direct
            // case it was never set.
            bindingResolver = null;
        }
        
        private void OnBindingItemChanged(object sender, BindingItemChangedEventArgs e)
        {
            // Item changes for keys outside bindingNames are ignored, whereas any collection
            // change recomputes.
            if (bindingNames.Contains(e.BindingItem.Key))
                UpdateValue();
        }

        private void OnBindingCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateValue();
        }

        private void UpdateValue()
        {
            // Until a deferred source resolves, bindingCollection is null and nothing is computed.
            // Entries keep the collection's order, not the order of bindingNames: names [b, a]
            // over collection [a, b, c] pass [a, b].
            if (bindingCollection != null)
                Value = converter.Convert(bindingCollection.Where(b => bindingNames.Contains(b.Key)).ToList(), targetValueType, converterParameter, CultureInfo.CurrentCulture);
        }

        public Binding Binding { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value
        {
            get { return value; }
            set { PropertyUtil.ChangeNotifiableRefProperty(this, ref this.value, value, null, null, "Value"); }
        }

        /// <summary>
        /// Forwards notification requests made through IRaiseOnPropertyChanged to the
        /// PropertyChanged event.
        /// </summary>
        void IRaiseOnPropertyChanged.OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
