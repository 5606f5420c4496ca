using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.ViewModel
{
    /// <summary>
    /// One page of list items shown in the explorer grid or tree: the rows (one
    /// <see cref="DictionaryValue"/> per item, in the order added) with the view whose fields are
    /// the columns.
    /// </summary>
    public interface IDynamicListSource : IEnumerable<DictionaryValue>
    {
        IView View { get; }

        /// <summary>
        /// The columns of the page (internal name to field).
        /// </summary>
        DynamicListAccessor Accessor { get; }

        /// <summary>
        /// The rows of the page.
        /// </summary>
        ObservableCollection<DictionaryValue> Data { get; }

        Task AddItemsAsync(IEnumerable<IFieldValuesItem> items);
    }

    /// <summary>
    /// The column schema of a <see cref="IDynamicListSource"/>.
    /// </summary>
    public class DynamicListAccessor
    {
        public DynamicListAccessor(IEnumerable<IField> fields)
        {
            var schema = new Dictionary<string, IField>();
            foreach (var field in fields ?? Enumerable.Empty<IField>())
            {
                if (field != null && !schema.ContainsKey(field.InternalName))
                {
                    schema.Add(field.InternalName, field);
                }
            }

            Schema = schema;
        }

        public IReadOnlyDictionary<string, IField> Schema { get; }
    }

    /// <inheritdoc />
    public class DynamicListSource : IDynamicListSource
    {
        public DynamicListSource(IView view) : this(view, null)
        {
        }

        /// <summary>
        /// The custom fields, when given and not empty, are the columns instead of the view's own.
        /// </summary>
        public DynamicListSource(IView view, IEnumerable<IField> customViewFields)
        {
            View = view;
            var customFields = customViewFields?.ToList();
            Accessor = new DynamicListAccessor(customFields is { Count: > 0 } ? customFields : view?.Fields);
        }

        public IView View { get; }

        public DynamicListAccessor Accessor { get; }

        public ObservableCollection<DictionaryValue> Data { get; } = new ObservableCollection<DictionaryValue>();

        public Task AddItemsAsync(IEnumerable<IFieldValuesItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    Data.Add(new DictionaryValue { FieldValueItem = item });
                }
            }

            return Task.CompletedTask;
        }

        public IEnumerator<DictionaryValue> GetEnumerator() => Data.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
