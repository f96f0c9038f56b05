/*
 * Base for interactivity objects that can be cloned and then sealed. Its data object,
 * interactivity target and binding-proxy flag can be set only until ISealable.Seal runs. After
 * that, each setter throws through CheckSeal. DeepClone builds a fresh copy of the same runtime
 * type and fills it through the subclass's CopyMembers between BeginInit and EndInit.
 */
using System;
using System.ComponentModel;
using System.Windows;
using garsaNex.Core;

namespace garsaNex.XamlCore.Interactivity
{
	public abstract class InteractivityObjectBase<T> : ContextObject, IInteractivityObject<T>
			where T: class
	{
		private DependencyObject _dataObject;
		private DependencyObject _interactivityTarget;
		private bool _proxifyBindings;
		protected bool IsSealed { get; private set; }

		public abstract void CopyMembers(T source);

		protected internal virtual DependencyObject DataObject
		{
			get { return _dataObject; }
			set
			{
				CheckSeal();
				_dataObject = value;
			}
		}
		protected internal virtual DependencyObject InteractivityTarget
		{
			get { return _interactivityTarget; }
			set
			{
				CheckSeal();
				_interactivityTarget = value;
			}
		}

		protected internal virtual bool ProxifyBindings {
			get { return _proxifyBindings; }
			set
			{
				CheckSeal();
				_proxifyBindings = value;
			}
		}

		protected void CheckSeal()
		{
			if (IsSealed)
			{
				throw new InvalidOperationException("Interactivity object is sealed and can not be changed");
			}
		}

		protected virtual void Seal() { }

		#region Implementation of IInteractivityObject

		public virtual void BeginInit()
		{
		}


		DependencyObject IInteractivityObject<T>.DataObject
		{
			get { return DataObject; }
			set { DataObject = value; }
		}

		public T DeepClone()
		{
			// The copy is a new instance, so it starts unsealed even when this object is sealed.
			// The casts through object assume the runtime type is a T.
			var copy = (InteractivityObjectBase<T>)ReflexionUtilInt.CreateInstance(GetType());
			copy.BeginInit();
			copy.CopyMembers((T)(object)this);
			copy.EndInit();
			return (T)(object)copy;
		}

		public virtual void Dispose()
		{
			
		}


		public virtual void EndInit()
		{
		}

		DependencyObject IInteractivityObject<T>.InteractivityTarget
		{
			get { return InteractivityTarget; }
			set { InteractivityTarget = value; }
		}

		bool ISealable.IsSealed
		{
			get { return IsSealed; }
		}

		bool IInteractivityObject<T>.ProxifyBindings
		{
			get { return ProxifyBindings; }
			set { ProxifyBindings = value; }
		}

		#endregion

		/// <summary>
		/// IsSealed is set before the virtual Seal runs, so guarded members are already locked
		/// inside overrides, and an override that throws still leaves the object sealed.
		/// </summary>
		void ISealable.Seal()
		{
			IsSealed = true;
			Seal();
		}
	}
}
