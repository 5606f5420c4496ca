/*
 * Asynchronously reads the property bag of the owner at the given path. Both the task and its
 * result are marked never null.
 */
using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Model.Properties;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Services.Properties
{
    public interface IPropertiesReader
    {
        [Pure]
        [NotNull, ItemNotNull]
        Task<IPropertyBag> GetPropertiesAsync([NotNull] string propertiesOwnerPath);
    }
}
