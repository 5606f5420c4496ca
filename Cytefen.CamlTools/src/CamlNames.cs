/*
 * Holds the XML element and attribute names used in CAML fragments. Each property returns its own
 * identifier through nameof, so renaming a property changes the emitted name.
 */
using JetBrains.Annotations;

namespace Cytefen.CamlTools
{
    [PublicAPI]
    public static class CamlNames
    {
        /// <summary>
        /// CamlHelper reads View, Query, Where, ViewFields, RowLimit, FieldRef, Name and Value.
        /// </summary>
        [NotNull]
        public static string View { get; } = nameof(View);

        [NotNull]
        public static string Query { get; } = nameof(Query);

        [NotNull]
        public static string Where { get; } = nameof(Where);

        [NotNull]
        public static string ViewFields { get; } = nameof(ViewFields);

        [NotNull]
        public static string RowLimit { get; } = nameof(RowLimit);

        [NotNull]
        public static string FieldRef { get; } = nameof(FieldRef);

        [NotNull]
        public static string Name { get; } = nameof(Name);

        [NotNull]
        public static string Id { get; } = nameof(Id);

        [NotNull]
        public static string Value { get; } = nameof(Value);

        [NotNull]
        public static string Type { get; } = nameof(Type);

        /// <summary>
        /// The comparison names from Eq through Contains are exposed for callers building query
        /// terms.
        /// </summary>
        [NotNull]
        public static string Eq { get; } = nameof(Eq);

        [NotNull]
        public static string Gt { get; } = nameof(Gt);

        [NotNull]
        public static string Geq { get; } = nameof(Geq);

        [NotNull]
        public static string Lt { get; } = nameof(Lt);

        [NotNull]
        public static string Leq { get; } = nameof(Leq);

        [NotNull]
        public static string BeginsWith { get; } = nameof(BeginsWith);

        [NotNull]
        public static string Contains { get; } = nameof(Contains);
    }
}
