namespace Cytefen.MagicMirror.AssemblyIndexerObjects {
    /// <summary>
    ///   Выбрасывается, в случае попытки сравнения несравнимой пары.
    /// </summary>
    public class UnsupportedOperationException : AssemblyIndexerException {
        /// <summary>
        ///   Создает новое исключение <see cref="UnsupportedOperationException" />.
        /// </summary>
        /// <param name="message">
        ///   Сообщение об ошибке.
        /// </param>
        public UnsupportedOperationException(string message) : base(message) {}
    }
}
