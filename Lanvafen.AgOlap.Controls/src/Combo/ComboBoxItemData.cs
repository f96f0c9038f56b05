namespace Lanvafen.AgOlap.Controls.Combo
{
    /// <summary>
    /// An item of a combo box: the value it stands for and the text it shows.
    /// </summary>
    public class ComboBoxItemData<T>
    {
        public ComboBoxItemData(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }

        public string Text { get; set; }

        /// <summary>
        /// The combo box shows an item that is not an element by this text.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
