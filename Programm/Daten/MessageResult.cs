namespace Daten
{
    /// <summary>
    /// Antwort eines Dialogs zusammen mit dem eingegebenen Wert.
    /// </summary>
    public class MessageResult<T>
    {
        public MessageResult(MessageOption Option, T Value)
        {
            this.Option = Option;
            this.Value = Value;
        }

        public MessageOption Option { get; }

        public T Value { get; }

        public override string ToString() => $"{Option}: {Value}";
    }
}
