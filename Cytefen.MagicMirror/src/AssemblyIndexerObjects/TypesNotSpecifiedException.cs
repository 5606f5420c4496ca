namespace Cytefen.MagicMirror.AssemblyIndexerObjects {
    /// <summary>
    ///   Выбрасывается, в случае отсутствия указаний на сравниваемые типы.
    /// </summary>
    public class TypesNotSpecifiedException : AssemblyIndexerException {
        /// <summary>
        ///   Создает новое исключение <see cref="TypesNotSpecifiedException" />.
        /// </summary>
        /// <param name="message">
        ///   Сообщение об ошибке.
        /// </param>
        public TypesNotSpecifiedException(string message) : base(message) {}
    }
}
