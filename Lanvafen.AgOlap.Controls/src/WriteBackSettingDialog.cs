/*
 * Shows a modal floating window that hosts a WritebackSettingControl initialized from a settings
 * wrapper. When the user confirms, it raises CompleteWriteBackSetting with the wrapper the control
 * returns. Show creates the control and the window and subscribes the close handler. That handler
 * unsubscribes itself, raises the event only on a true dialog result, and detaches the control
 * from the window. Each call to Show builds a fresh control and window from the same wrapper.
 */
using System;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.MdxDesigner.Setting;
using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.UI;
using System.Windows;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls
{
  public class WriteBackSettingDialog
  {
    private readonly DependencyObject _owner;
    private readonly WriteBackSettingWrapper _wrapper;

    public event EventHandler<WriteBackSettingEventArgs> CompleteWriteBackSetting;

    /// <summary>
    /// Конструктор <see cref="WriteBackSettingDialog"/>
    /// </summary>
    /// <param name="wrapper">объект, содержащий настройки элемента привязанного к серверу мероприятий</param>
    /// <param name="owner"></param>
    public WriteBackSettingDialog(WriteBackSettingWrapper wrapper, DependencyObject owner = null)
    {
      _wrapper = wrapper;
      _owner = owner;
    }

    private void dlg_DialogClosed(object sender, EventArgs eventArgs)
    {
      var dlg = (FloatingWindow)sender;
      // Unsubscribing here means the closed window no longer references this handler.
      dlg.Closed -= dlg_DialogClosed;
      var control = (WritebackSettingControl)dlg.Content;
      // Only a DialogResult of true raises the event; false or null raise nothing.
      if (dlg.DialogResult.GetValueOrDefault() && dlg.DialogResult != null)
      {
        Raise_WriteBackSetting(sender, new WriteBackSettingEventArgs(control.GetWrapper()));
      }
      // Content is cleared on every close, confirmed or not, so the control is always detached
      // from the window.
      dlg.Content = null;
    }

    private void Raise_WriteBackSetting(Object target, WriteBackSettingEventArgs args)
    {
      if (CompleteWriteBackSetting != null)
      {
        // The target argument is not forwarded; handlers receive this dialog object as the sender.
        CompleteWriteBackSetting(this, args);
      }
    }


    public void Show()
    {
      var control = new WritebackSettingControl
      {
        Margin = new Thickness(0, 0, 0, 0),
        BorderBrush = new SolidColorBrush(Colors.Black)
      };
      control.Initialize(_wrapper);

      var dlg = LanvafenWindowUtils.InitWindow(new FloatingWindow()
      {
        Title = Localization.SettingControl_Writeback,
        WindowStartupLocation = WindowStartupLocation.CenterScreen,
        Buttons = CommonWindowButtons.OkButton,
        MinHeight = 400,
        MinWidth = 500,
        Height = 500,
        Width = 600
      }, _owner);

      dlg.Closed += dlg_DialogClosed;
      dlg.Content = control;
      dlg.ShowDialog();
    }
  }

  /// <summary>
  /// Аргументы события завершения настроек элемента привязанного к серверу мероприятий
  /// </summary>
  public class WriteBackSettingEventArgs : EventArgs
  {
    public WriteBackSettingWrapper Settings { get; set; }

    /// <summary>
    /// Конструктор <see cref="WriteBackSettingEventArgs"/>
    /// </summary>
    /// <param name="settings">объект, содержащий настройки элемента привязанного к серверу мероприятий</param>
    public WriteBackSettingEventArgs(WriteBackSettingWrapper settings)
    {
      Settings = settings;
    }

  }
}
