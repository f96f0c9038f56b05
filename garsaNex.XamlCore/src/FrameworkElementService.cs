/*
 * Exposes a FrameworkElement's mouse-over and loaded state, size and transform to its host as
 * properties with INotifyPropertyChanged notifications. Create builds an instance and attaches it
 * to the element. OnAttach then subscribes to the element's events and keeps each subscription in
 * a disposable list, which OnDetach disposes. The event handlers update private fields through
 * setters that raise PropertyChanged. TransformToHost is cached and cleared on every layout pass,
 * so the next read recomputes it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using garsaNex.Core;
using garsaNex.Core.Monads;

namespace garsaNex.XamlCore
{
    // General service class for FrameworkElement
    public class FrameworkElementService : ServiceBase<FrameworkElement>, INotifyPropertyChanged
    {
        private bool isMouseOver;
        private bool isLoaded;
        private GeneralTransform transformToHost;
        private PropertyChangedEventHandler propertyChanged;
        private readonly DisposableList disposableList = new DisposableList();

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private FrameworkElementService()
        {
        }

        internal static FrameworkElementService Create( FrameworkElement fre )
        {
            FrameworkElementService service = new FrameworkElementService();
            // Attach is reached through the service interface rather than called on the instance
            // directly.
            Monads.DirectCast<IDependencyObjectService<FrameworkElement>>( service ).Attach( fre );

            return service;
        }

        // True while the mouse pointer is over the attached element
        public bool IsMouseOver
        {
            get { return isMouseOver; }
            private set
            {
                isMouseOver = value;
                OnPropertyChanged();
            }
        }

        // True while the attached element is loaded
        public bool IsLoaded
        {
            get { return isLoaded; }
            private set
            {
                isLoaded = value;
                OnPropertyChanged();
            }
        }

        public Size ActualSize
        {
            get { return UIHelper.GetActualSize( Target ); }
        }

        public double ActualWidth
        {
            get { return Target.ActualWidth; }
        }

        public double ActualHeight
        {
            get { return Target.ActualHeight; } 
        }

        // General transform to host
        public GeneralTransform TransformToHost
        {
            // Lazily computed when the field is null. The layout handler sets it back to null, so
            // listeners are notified and their next read recomputes the transform.
            get { return transformToHost ?? ( transformToHost = UIHelper.TransformToHost( Target ) ); }
            set
            {
                transformToHost = value;
                OnPropertyChanged();
            }
        }

        // Host relative box
        public Rect HostRelativeBox
        {
            // Maps the element's client box into host coordinates through the cached transform. It
            // raises no notification of its own, so observers rely on the TransformToHost change.
            get { return TransformToHost.TransformBounds( UIHelper.GetClientBox( Target ) ); }
        }

        protected override void OnAttach()
        {
            base.OnAttach();
            FrameworkElement fre = Target;

            disposableList.Add( UIElementEvents.OnMouseEnter( fre, () => IsMouseOver = true ) );
            disposableList.Add( UIElementEvents.OnMouseLeave( fre, () => IsMouseOver = false ) );
            disposableList.Add( FrameworkElementEvents.OnLoaded( fre, () => IsLoaded = true ) );
            disposableList.Add( FrameworkElementEvents.OnUnloaded( fre, () => IsLoaded = false ) );
            // Each layout pass may move the element relative to its host, so the cached transform
            // is dropped.
            disposableList.Add( FrameworkElementEvents.OnLayoutUpdated( fre, () => TransformToHost = null ) );
            // ActualSize, ActualWidth and ActualHeight read live from Target without backing
            // fields, so only this handler tells listeners they changed.
            disposableList.Add( FrameworkElementEvents.OnSizeChanged( fre, OnSizeChanged ) );
        }

        private void OnSizeChanged( Size oldSize, Size newSize )
        {
            RaiseOnPropertyChanged( "ActualSize" );
            RaiseOnPropertyChanged( "ActualWidth" );
            RaiseOnPropertyChanged( "ActualHeight" );
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            // Disposing the list ends every subscription made in OnAttach.
            disposableList.Dispose();
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: if another thread replaced the delegate between the read and the
                // CompareExchange, the loop retries with the newer value.
                PropertyChangedEventHandler comparand, current = propertyChanged;
                do
                {
                    comparand = current;
                    PropertyChangedEventHandler value2 = ( PropertyChangedEventHandler )Delegate.Combine( comparand, value );
                    current = System.Threading.Interlocked.CompareExchange( ref propertyChanged, value2, comparand );
                }
                while( current != comparand );
            }

            remove
            {
                // Same retry loop as add, using Delegate.Remove.
                PropertyChangedEventHandler comparand, current = propertyChanged;
                do
                {
                    comparand = current;
                    PropertyChangedEventHandler value2 = ( PropertyChangedEventHandler )Delegate.Remove( comparand, value );
                    current = System.Threading.Interlocked.CompareExchange( ref propertyChanged, value2, comparand );
                }
                while( current != comparand );
            }
        }

        // PropertyChanged を直接呼び出すことはできないので
        private void RaiseOnPropertyChanged( string propertyName )
        {
            // The handler is copied to a local so that a concurrent remove between the null check
            // and the call cannot leave it null.
            PropertyChangedEventHandler handler = propertyChanged;
            if( handler != null )
                handler( this, new PropertyChangedEventArgs( propertyName ) );
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name. For example, the IsLoaded setter
        /// raises "IsLoaded" without passing a string.
        /// </summary>
        protected virtual void OnPropertyChanged( [ CallerMemberName ] string propertyName = null )
        {
            RaiseOnPropertyChanged( propertyName );
        }
        #endregion
    }
}
