using System;

namespace Cytefen.MagicMirror.AssemblyIndexerObjects {
    /// <summary>
    ///   Выбрасывается при отсутствии возможности произвести операцию с двумя несовместимыми объектами.
    /// </summary>
    public class IncompatibilityException : AssemblyIndexerException {
        /// <summary>
        ///   Создает новое исключение <see cref="IncompatibilityException" />.
        /// </summary>
        /// <param name="message">
        ///   Сообщение об ошибке.
        /// </param>
        /// <param name="innerException">
        ///   Исключение, приведшее к возникновению текущего исключения, или ссылка null, если внутреннее исключение не
        ///   задано.
        /// </param>
        public IncompatibilityException(string message, Exception innerException = null) : base(message, innerException) {}
    }
}
