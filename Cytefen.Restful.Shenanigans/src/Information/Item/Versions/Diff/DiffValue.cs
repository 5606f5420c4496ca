using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions.Diff
{
    /// <summary>
    /// A metadata value that differs between two versions of an item.
    /// </summary>
    [PublicAPI]
    public class DiffValue
    {
        public DiffValue([CanBeNull] object originalValue, [CanBeNull] object newValue)
        {
            OriginalValue = originalValue;
            NewValue = newValue;
        }

        [CanBeNull]
        public object OriginalValue { get; }

        [CanBeNull]
        public object NewValue { get; }
    }
}
