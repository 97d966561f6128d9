namespace SYTERIAClient
{
    /// <summary>
    /// An entry of the source combo: shown by its Text, Value is the DSN name.
    /// </summary>
    public class ComboboxItem
    {
        public string Text { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
