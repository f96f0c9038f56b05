namespace Lanvafen.AgOlap.Controls.ValueCopy
{
    /// <summary>
    /// Интерфейс приглашения пользователя с вопросом для введения окончательного решения 
	/// о выполнении действия предложенного через IMenuAction.Execute
    /// </summary>
    public interface IChoiceDialog
    {
        /// <summary>
        /// Returns void, so the user's choice must be reported through other members.
        /// </summary>
        void Show();
    }
}
