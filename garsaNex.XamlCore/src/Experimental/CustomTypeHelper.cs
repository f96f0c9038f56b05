/*
 * Exposes an ExpandoPropertyCollection through System.Reflection types, so code that expects a
 * Type and PropertyInfo can read and write its entries. CustomTypeHelper keeps a name-keyed cache
 * of ExpandoPropertyInfo wrappers and lazily builds one ExpandoType. ExpandoPropertyInfo forwards
 * every get and set to the ExpandoProperty it wraps and ignores the target object. ExpandoType
 * answers property queries from the live collection and adds missing entries on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore.Experimental
{
	public class CustomTypeHelper
	{
		readonly ExpandoPropertyCollection _expando;
		readonly Dictionary<String, ExpandoPropertyInfo> _customProperties = new Dictionary<string, ExpandoPropertyInfo>();
		ExpandoType _ctype;

		public CustomTypeHelper(ExpandoPropertyCollection expando)
		{
			_expando = expando;
		}

		public void AddProperty(ExpandoProperty expandoProperty)
		{
			// A repeated name keeps the first wrapper and its ExpandoProperty, and only the new
			// Value is copied across, so a differing PropertyType on the later property is
			// dropped.
			ExpandoPropertyInfo property = _customProperties.GetValueOrDefault(expandoProperty.PropertyName);
			if (property != null)
			{
				property.Value = expandoProperty.Value;
				return;
			}
			
			var info = new ExpandoPropertyInfo(expandoProperty);
			this._customProperties[expandoProperty.PropertyName] = info;
		}

		public Object GetPropertyValue(String propertyName)
		{
			// An unknown name makes the lookup null, and the monad Return maps a found wrapper to
			// its Value.
			return _customProperties.GetValueOrDefault(propertyName).Return(p => p.Value);
		}

		public Type GetCustomType(ExpandoPropertyCollection expandoPropertyCollection)
		{
			// Built once from the collection given to the constructor and cached in _ctype, so
			// every call returns the same instance.
			return _ctype ?? (_ctype = new ExpandoType(this._expando));
		}

		class ExpandoPropertyInfo : NotImplementedPropertyInfo
		{
			private readonly ExpandoProperty _expandoProperty;

			public ExpandoPropertyInfo(ExpandoProperty expandoProperty)
			{
				_expandoProperty = expandoProperty;
			}

			public override bool CanRead
			{
				get { return true; }
			}

			public override bool CanWrite 
			{
				get { return true; }
			} 

			public override string Name
			{
				get
				{
					return _expandoProperty.PropertyName;
				}
			}

			public override Type PropertyType
			{
				get
				{
					return _expandoProperty.PropertyType;
				}
			}

			/// <summary>
			/// The value lives in the wrapped ExpandoProperty, so obj and index are ignored and all
			/// wrappers of one property see the same value.
			/// </summary>
			public override object GetValue(object obj, BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture)
			{
				return Value;
			}

			public override void SetValue(object obj, object value, BindingFlags invokeAttr, System.Reflection.Binder binder, object[] index, System.Globalization.CultureInfo culture)
			{
				Value = value;
			}

			public object Value
			{
				get { return _expandoProperty.Value;  }
				set { _expandoProperty.Value = value;  }
			}
		}

		class ExpandoType : NotImplementedType
		{
			private readonly ExpandoPropertyCollection _expando;

			public ExpandoType(ExpandoPropertyCollection expando)
			{
				_expando = expando;
			}

			public override PropertyInfo[] GetProperties(BindingFlags bindingAttr)
			{
				return _expando.Select(p => new ExpandoPropertyInfo(p)).Cast<PropertyInfo>().ToArray();
			}

			protected override PropertyInfo GetPropertyImpl(string name, BindingFlags bindingAttr, System.Reflection.Binder binder, Type returnType, Type[] types, ParameterModifier[] modifiers)
			{
				var property = _expando.FirstOrDefault(p => p.PropertyName == name);
				if (property == null)
				{
					// A name not yet present is added with returnType as its type, so looking up
					// "Width" with typeof(double) grows the collection by one double entry.
					property = new ExpandoProperty() { PropertyName = name, PropertyType = returnType };
					_expando.Add(property);
				}

				return new ExpandoPropertyInfo(property);
			}

			public override string Name
			{
				get { return "Expando"; }
			}
		}
    }
}
