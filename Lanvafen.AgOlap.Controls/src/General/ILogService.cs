using System;

namespace Lanvafen.AgOlap.Controls.General
{
	/// <summary>
	/// Сервис регистрации информации о процессе работы приложения.
	/// </summary>
    public interface ILogService
	{
		/// <summary>
		/// Регистрация ошибки.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="message">Текст сообщения</param>
		void LogError(object sender, string message);

		/// <summary>
		/// Регистрация ошибки из исключительной ситуации.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="exception">Исключение</param>
		void LogError(object sender, Exception exception);

		/// <summary>
		/// Регистрация сообщения.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="message">Текст сообщения</param>
		void LogWarning(object sender, string message);


		/// <summary>
		/// Регистрация информационного сообщения.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="message">Текст сообщения</param>
		void LogInformation(object sender, string message);

		/// <summary>
		/// Регистрация информационного сообщения.
		/// </summary>
		/// <param name="sender">Отправитель</param>
		/// <param name="message">Текст сообщения</param>
		void LogInformationDialog(object sender, string message);

	}
}
