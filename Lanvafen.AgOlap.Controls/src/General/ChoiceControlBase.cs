/*
 * Provides a read-only text box with a "..." button that opens a modal FloatingWindow holding an
 * IChoiceControl, with OK and Cancel buttons. ShowDialog, reached through the button or a double
 * click, first calls the overridable OnBeforePopUp, where derived controls prepare ContentControl
 * and Header, and opens the window only if that hook does not throw. OK is enabled only while
 * ContentControl reports IsReadyToSelection, and UpdateButtonsState asks for this again. When the
 * window closes, its Closed handler calls ApplySelection for a true result and CancelSelection
 * otherwise. A flag stops those methods from closing the window a second time; the handler then
 * calls OnPopupClosed and drops the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using garsaNex.XamlCore.CommandCore;
using garsaNex.UI;


namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Базовый контрол выбора значения.
    /// </summary>
    public class ChoiceControlBase : AgControlBase
    {
        /// <summary>
        /// Текст выбранного элемента.
        /// </summary>
        public readonly TextBox SelectedItemTextBox;
        /// <summary>
        /// The controller is created once, on the first tooltip assignment. The tooltip control is
        /// replaced on every assignment, and the previous one is disposed.
        /// </summary>
        private TooltipController _tooltipController;
        private ToolTipControl _toolTipControl;
        /// <summary>
        /// Поллноценный текст для всплывающей подсказки, вкоторой указывается элемент, тип и весь путь к выбранному элементу.
        /// </summary>
        public ToolTipObject ToolTipString
        {
            // A null value throws here, because its Text and Caption are read.
            set
            {
                if (_tooltipController == null)
                {
                    // Attached to the current Content, which after construction is the layout
                    // grid.
                    _tooltipController = new TooltipController(Content);
                }
                if (_toolTipControl != null)
                {
                    _toolTipControl.Dispose();
                }
                _toolTipControl = new ToolTipControl() { Text = value.Text, Caption = value.Caption };
                _tooltipController.ToolTipContent = _toolTipControl;
            }
        }
        /// <summary>
        /// Shared by every window this control opens. Its CanExecute is asked again only through
        /// UpdateButtonsState.
        /// </summary>
        private readonly RelayCommand _okButtonCommand;

        private string _header;

        /// <summary>
        /// Текст выбранного элемента.
        /// </summary>
        public string Text
        {
            get { return SelectedItemTextBox.Text; }
            set { SelectedItemTextBox.Text = value; }
        }

        /// <summary>
        /// Загаловок СhoosePopUp.
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                // Null becomes an empty string, and an open window's title changes at once.
                _header = value ?? string.Empty;
                if (_floatingWindow != null)
                {
                    _floatingWindow.Title = _header;
                }
            }
        }

        /// <summary>
        /// Открыто ли окно внутреннего элмента выбора.
        /// </summary>
        public bool IsPopupOpen { get; private set; }

        /// <summary>
        /// True only while FloatingWindowOnClosed runs ApplySelection or CancelSelection, so those
        /// methods do not close a window that is already closing.
        /// </summary>
        private bool _closeHandler;
        /// <summary>
        /// Set by ShowDialog and cleared at the end of the Closed handler; null whenever no dialog
        /// is open.
        /// </summary>
        private FloatingWindow _floatingWindow;

        private IChoiceControl _choiceControl;
        /// <summary>
        /// Контрол выбора значения.
        /// </summary>
        public IChoiceControl ContentControl
        {
            get
            {
                return _choiceControl;
            }
            set
            {
                // Stored even when no window is open; ShowDialog uses it as the new window's
                // content.
                _choiceControl = value;
                if (_floatingWindow != null)
                {
                    _floatingWindow.Content = value;
                }
            }
        }

        /// <summary>
        /// Результат закрытия диалога.
        /// </summary>
        public bool DialogResult
        {
            get
            {
                // This is false when there is no window or no result yet. The Closed handler nulls
                // the window field after PopupClosed, so it reads false after that.
                if (_floatingWindow != null && _floatingWindow.DialogResult != null)
                {
                    return _floatingWindow.DialogResult.Value;
                }
                return false;
            }
        }

        /// <summary>
        /// Событие закрытия внутреннего элемента выбора.
        /// </summary>
        protected virtual void OnPopupClosed()
        {
        }

        public ChoiceControlBase()
        {
            _header = String.Empty;

            // The OK button runs OnFloatingWindowOkExecuted, and CanFloatingWindowOkExecuted
            // decides whether it is enabled.
            _okButtonCommand = new RelayCommand(OnFloatingWindowOkExecuted, CanFloatingWindowOkExecuted);

            // Double clicking anywhere on the control opens the dialog, just as the button does.
            MouseLeftButtonDown += TreeItemControl_MouseLeftButtonDown;

            var grid = new Grid
            {
                Background = new SolidColorBrush(Colors.White)
            };

            // The first, star-sized column holds the text box, followed by two auto-sized columns.
            // The button sits in the third column, so the second stays empty.
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            SelectedItemTextBox = new SingleLineTextBox
            {
                IsReadOnly = true,
                IsTabStop = false,
                VerticalAlignment = VerticalAlignment.Stretch,
                Margin = new Thickness(0),
                Padding = new Thickness(2, 0, 0, 0),
                VerticalContentAlignment = VerticalAlignment.Center,
                Background = new SolidColorBrush(Colors.White)
            };
            grid.Children.Add(SelectedItemTextBox);

            // The negative left margin pulls the button one unit over the text box.
            var button = new Button {Margin = new Thickness(-1, 0, 0, 0), Content = "...", Padding = new Thickness(0)};
            button.Click += (sender, args) => ShowDialog();

            grid.Children.Add(button);
            Grid.SetColumn(button, 2);
            // The chained assignment gives the control and the square button the same size of 23.
            Height = button.Height = button.Width = 23;//используем те же значения высоты, что и на контроле TextPopUp

            Content = grid;
        }

        /// <summary>
        /// Открывает внутренний элемент выбора.
        /// </summary>
        public void ShowDialog()
        {
            try
            {
                // Any exception from the hook cancels the opening silently, including the
                // ArgumentException that HierarchyChoicePopUp throws for missing settings. No
                // window is created and no close handling follows.
                OnBeforePopUp();
            }
            catch (Exception)
            {
                return;
            }

            // A new 500 by 400 window is built on every call, with the current Header as title and
            // ContentControl as content.
            _floatingWindow = new FloatingWindow
                                  {
                                      Title = Header,
                                      Width = 500,
                                      Height = 400,
                                      WindowStartupLocation = WindowStartupLocation.Manual,

                                      Buttons = new WindowButtonsSource() 
                                      {
                                          new WindowButtonDescription()
                                          {
                                              Content = Localization.OK,
                                              Command = _okButtonCommand
                                          },
                                          new CancelButtonDescription() 
                                          {
                                              Content = Localization.Cancel
                                          }
                                      },
                                      Content = ContentControl
                                  };
            // Subscribed before the window is shown, so the close path runs however the window is
            // dismissed.
            _floatingWindow.Closed += FloatingWindowOnClosed;
            LanvafenWindowUtils.InitWindow(_floatingWindow, this);
            _floatingWindow.ShowDialog();
        }

        //Обработчик закрытия окна с элеметом выбора.
        private void FloatingWindowOnClosed(object sender, EventArgs eventArgs)
        {
            // Detaching the handler and the content means this window no longer holds the
            // ContentControl that the next window will use.
            _floatingWindow.Closed -= FloatingWindowOnClosed;
            _floatingWindow.Content = null;

            _closeHandler = true;

            // A null result, as when the window is closed without OK, is treated as a cancel.
            if (_floatingWindow.DialogResult ?? false)
            {
                ApplySelection();
            }
            else
            {
                CancelSelection();
            }

            IsPopupOpen = false;
            _closeHandler = false;

            // PopupClosed still reads the window's DialogResult. After it, CloseWithResult does nothing
            // and DialogResult reads false until the next ShowDialog.
            OnPopupClosed();
            // Cleared last, so OnPopupClosed overrides can still read DialogResult and can still
            // use the window.
            _floatingWindow = null;
        }

        /// <summary>
        /// Применение изменений.
        /// </summary>
        protected void CloseWithResult(bool result)
        {
            // Does nothing when no window is open, including after the Closed handler has run.
            if (_floatingWindow == null)
            {
                return;
            }
            // Example: a result of null or false with result true gets assigned; a result that is
            // already true leads to an explicit Close instead.
            if (_floatingWindow.DialogResult != result || _floatingWindow.DialogResult == null)
            {
                _floatingWindow.DialogResult = result;
            }
            else
            {
                _floatingWindow.Close();
            }
        }

        //Если есть выбранный элемент, то кнопка Ok доступна.
        private bool CanFloatingWindowOkExecuted()
        {
            // False until a derived class sets ContentControl.
            return ContentControl != null && ContentControl.IsReadyToSelection;
        }

        private void OnFloatingWindowOkExecuted()
        {
            if (_floatingWindow == null)
            {
                return;
            }
            // Only sets the result; the selection is applied later in FloatingWindowOnClosed, not
            // here.
            _floatingWindow.DialogResult = true;
        }

        private void TreeItemControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks open the dialog; single clicks are ignored.
            if(e.ClickCount==2)
            {
                ShowDialog();
            }
        }

        /// <summary>
        /// Обновление значения кнопки подтверждения.
        /// </summary>
        protected void UpdateButtonsState()
        {
            // Derived controls call this after the content or the selection changes, so the OK
            // button reads CanFloatingWindowOkExecuted again.
            _okButtonCommand.OnCanExecuteChanged();
        }
        /// <summary>
        /// Действия перед открытием внутреннего элемента выбора.
        /// </summary>
        protected virtual void OnBeforePopUp()
        {
        }

        /// <summary>
        /// Применение изменений.
        /// </summary>
        protected virtual void ApplySelection()
        {
            // Outside the Closed handler this closes the open window without setting a result;
            // inside the handler the window is already closing, so it does nothing.
            if (!_closeHandler && _floatingWindow != null)
            {
                _floatingWindow.Close();
            }
        }

        /// <summary>
        /// Отмена изменений.
        /// </summary>
        protected virtual void CancelSelection()
        {
            // Uses the same guard as ApplySelection: a call made while the window is open closes
            // it, and a call made from the Closed handler does nothing.
            if (!_closeHandler && _floatingWindow != null)
            {
                _floatingWindow.Close();
            }
        }
    }
}
