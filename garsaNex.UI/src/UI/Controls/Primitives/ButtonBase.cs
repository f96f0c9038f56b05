/*
 * Base for clickable content controls that turns a left-button press and release inside the
 * control into a click. A click raises Click and then runs the bound command. Changes to Command
 * or CommandParameter re-query CanExecute and set IsEnabled from the result. The command's
 * CanExecuteChanged is observed through a listener that is replaced whenever Command changes.
 * Focus, hover and press flags live in private fields; each set raises PropertyChanged and
 * reapplies the visual state.
 */
namespace garsaNex.UI.Controls.Primitives
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using System.Windows.Input;
	using garsaNex.Core.Monads;
	using garsaNex.XamlCore;
	using garsaNex.XamlCore.PropertyCore;

	public abstract class ButtonBase : ContentControl, INotifyPropertyChanged
	{
		bool _isFocused;
		/// <summary>
		/// Set only when CaptureMouse succeeds on button down, so a button-up with no matching
		/// captured press never clicks.
		/// </summary>
		bool _isMouseCaptured;
		bool _isMouseOver;
		bool _isPressed;
		/// <summary>
		/// Listener subscribed to the current command's CanExecuteChanged; null while Command is
		/// null.
		/// </summary>
		WeakEventListener<ButtonBase, Object, EventArgs> _weakCanExecuteChangedListener;

		private void CanExecuteChanged()
		{
			this.UpdateCanExecute();
		}

		private void ExecuteCommand()
		{
			var commandParameter = this.CommandParameter;
			var command = this.Command;
			// CanExecute is checked again at click time, so a command that became unavailable
			// since the last IsEnabled update is not run.
			if (command != null && command.CanExecute(commandParameter))
				command.Execute(commandParameter);
		}

		private void OnCommandChanged()
		{
			// Detach from previous command.
			_weakCanExecuteChangedListener = _weakCanExecuteChangedListener.Do(w => w.Dispose(), null);
			var newValue = this.Command;
			if (newValue != null)
			{
				this._weakCanExecuteChangedListener = new WeakEventListener<ButtonBase, object, EventArgs>(this)
				{
					OnEventAction = (instance, source, eventArgs) => instance.CanExecuteChanged(),
					OnDetachAction = weakEventListener => newValue.CanExecuteChanged -= weakEventListener.OnEvent
				};
				// Attach to new command.
				newValue.CanExecuteChanged += this._weakCanExecuteChangedListener.OnEvent;
			}

			// Runs even when the new command is null, so clearing Command re-enables the control.
			this.UpdateCanExecute();
		}

		private void OnCommandParameterChanged()
		{
			UpdateCanExecute();
		}

		private void UpdateCanExecute()
		{
			var command = this.Command;
			var commandParameter = this.CommandParameter;
			// A null command means enabled. Any IsEnabled value set elsewhere is overwritten
			// whenever Command, CommandParameter or CanExecute changes.
			this.IsEnabled = command == null || command.CanExecute(commandParameter);
		}

		public event EventHandler Click;

		public static readonly DependencyProperty CommandProperty =
			DependencyPropertyManager.Register("Command"
				,	typeof(ICommand)
				,	typeof(ButtonBase)
				,	new PropertyMetadata(null, DP.Callback<ButtonBase>(g => g.OnCommandChanged()))
				);

		public ICommand Command
		{
			get
			{
				return (ICommand)GetValue(CommandProperty);
			}
			set
			{
				SetValue(CommandProperty, value);
			}
		}
		public static readonly DependencyProperty CommandParameterProperty =
			DependencyPropertyManager.Register("CommandParameter"
				,	typeof(object)
				,	typeof(ButtonBase)
				,	new PropertyMetadata(null, DP.Callback<ButtonBase>(g => g.OnCommandParameterChanged()))
				);

		public object CommandParameter
		{
			get
			{
				return GetValue(CommandParameterProperty);
			}
			set
			{
				SetValue(CommandParameterProperty, value);
			}
		}

		public bool IsFocused
		{
			get
			{
				return this._isFocused;
			}
			private set
			{
				// The setters do not compare with the old value; every assignment raises
				// PropertyChanged and reapplies the visual state.
				this._isFocused = value;
				this.OnPropertyChanged("IsFocused");
				this.UpdateVisualState(true);
			}
		}

		public bool IsMouseOver
		{
			get
			{
				return this._isMouseOver;
			}
			private set
			{
				this._isMouseOver = value;
				this.OnPropertyChanged("IsMouseOver");
				this.UpdateVisualState(true);
			}
		}

		public bool IsPressed
		{
			get
			{
				return this._isPressed;
			}
			private set
			{
				this._isPressed = value;
				this.OnPropertyChanged("IsPressed");
				this.UpdateVisualState(true);
			}
		}

		protected virtual void GoToState(bool useTransitions, string state)
		{
			VisualStateManager.GoToState(this, state, useTransitions);
		}

		protected virtual void OnClick()
		{
			var click = Click;
			if (click != null)
				click(this, EventArgs.Empty);

			// Click handlers run before the command, so an exception thrown by a handler keeps the
			// command from executing.
			this.ExecuteCommand();
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			this.IsFocused = true;
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			this.IsFocused = false;
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			this.IsMouseOver = true;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			this.IsMouseOver = false;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			this._isMouseCaptured = CaptureMouse();
			if (this._isMouseCaptured)
				this.IsPressed = true;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			if (!this._isMouseCaptured)
				return;

			ReleaseMouseCapture();
			this._isMouseCaptured = false;

			// Dragging off the control and releasing ends the press without a click.
			var clientBoxContainsPosition = UIHelper.GetClientBox(this).Contains(e.GetPosition(this));
			if (clientBoxContainsPosition)
				this.OnClick();

			// Cleared after OnClick, so Click handlers and the command still see IsPressed as
			// true.
			this.IsPressed = false;
		}

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			var propertyChanged = PropertyChanged;
			if (propertyChanged != null)
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// The first group picks the first match in the order Disabled, Pressed, MouseOver, Normal;
		/// the focus group is set separately, and a disabled control always shows Unfocused.
		/// </summary>
		protected virtual void UpdateVisualState(bool useTransitions)
		{
			if (!this.IsEnabled)
				GoToState(useTransitions, "Disabled");
			else if (this.IsPressed)
				GoToState(useTransitions, "Pressed");
			else if (this.IsMouseOver)
				GoToState(useTransitions, "MouseOver");
			else
				GoToState(useTransitions, "Normal");

			if (this.IsFocused && this.IsEnabled)
				GoToState(useTransitions, "Focused");
			else
				GoToState(useTransitions, "Unfocused");
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
