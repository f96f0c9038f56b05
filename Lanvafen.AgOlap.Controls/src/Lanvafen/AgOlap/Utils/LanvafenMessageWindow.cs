using System;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Utils
{
    /// <summary>
    /// Статический класс для отображения сообщений.
    /// </summary>
    public static class LanvafenMessageWindow
    {
        #region Показ сообщений

        /// <summary>Выводит на экран информационное сообщение с заголовком окна сообщения по умолчанию и null ("Nothing" в Visual Basic) выбранной кнопкой.</summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="message">Выводимое в окне сообщения (для visual basic это текст "Message").</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        public static void Show(DependencyObject owner, string message, Action<MessageWindowResult> onMessageResult)
        {
            // These methods return void, so code that depends on the user's answer must go into
            // onMessageResult.
            MessageWindow.Show(message, onMessageResult);
        }

        /// <summary>Выводит на экран сообщение с определенным текстом и заголовком и null ("Nothing" в Visual Basic) выбранной кнопкой.</summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="message">Выводимое в окне сообщения (для visual basic это текст "Message").</param>
        /// <param name="caption">Выводимый жирным текст в заголовке окна сообщения.</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        public static void Show(DependencyObject owner, string message, string caption, Action<MessageWindowResult> onMessageResult)
        {
            // The caption is passed through as given; this overload leaves buttons and image to
            // MessageWindow.
            MessageWindow.Show(message, caption, onMessageResult);
        }
        
        /// <summary>Выводит на экран сообщение с определенным текстом, заголовком и кнопками и возвращает его назначение.</summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="message">Выводимое в окне сообщения (для visual basic это текст "Message").</param>
        /// <param name="caption">Выводимый жирным текст в заголовке окна сообщения.</param>
        /// <param name="buttons">Определяет кнопки выводимые в окне сообщения.</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        public static void Show(DependencyObject owner, string message, string caption, MessageWindowButtons buttons, Action<MessageWindowResult> onMessageResult)
        {
            // buttons decides which results onMessageResult can receive.
            MessageWindow.Show(message, caption, buttons, onMessageResult);
        }

        /// <summary>Выводит на экран окно с кнопками на нем содержащее текст и заголовок, и пиктограмму, и возвращает его назначение.</summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="message">Выводимое в окне сообщения (для visual basic это текст "Message").</param>
        /// <param name="caption">Выводимый жирным текст в заголовке окна сообщения.</param>
        /// <param name="buttons">Определяет кнопки выводимые в окне сообщения.</param>
        /// <param name="image">Выводимая в сообщении пиктограмма.</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        public static void Show(DependencyObject owner, string message, string caption, MessageWindowButtons buttons, MessageBoxImage image, Action<MessageWindowResult> onMessageResult)
        {
            MessageWindow.Show(message, caption, buttons, image, onMessageResult);
        }

        /// <summary>Выводит на экран окно с кнопками на нем содержащее текст и заголовок, и пиктограмму, и возвращает его назначение.</summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="message">Выводимое в окне сообщения (для visual basic это текст "Message").</param>
        /// <param name="caption">Выводимый жирным текст в заголовке окна сообщения.</param>
        /// <param name="buttons">Определяет кнопки выводимые в окне сообщения.</param>
        /// <param name="image">Выводимая в сообщении пиктограмма.</param>
        /// <param name="defaultResult">Default deffered result</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        public static void Show(DependencyObject owner, string message, string caption, MessageWindowButtons buttons, MessageBoxImage image, MessageWindowResultKind defaultResult, Action<MessageWindowResult> onMessageResult)
        {
            // defaultResult is passed through unchanged; its effect is decided by MessageWindow.
            MessageWindow.Show(message, caption, buttons, image, defaultResult, onMessageResult);
        }

        /// <summary>
        /// Выводит сообщение с использованием опций.
        /// </summary>
        /// <param name="owner">Объект квалифицированного доступа, поясняющий обработчик события.</param>
        /// <param name="options">Опции отображения сообщения.</param>
        /// <param name="onMessageResult">Обработчик события закрытия сообщения.</param>
        /// <returns></returns>
        public static void Show(DependencyObject owner, MessageWindowOptions options, Action<MessageWindowResult> onMessageResult)
        {
            // All display settings travel in options; the callback is the only other argument.
            MessageWindow.Show(options,onMessageResult);
        }

        #endregion
    }
}
