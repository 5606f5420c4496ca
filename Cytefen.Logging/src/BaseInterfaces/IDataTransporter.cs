using System.Collections.Generic;

namespace Cytefen.Logging.BaseInterfaces
{
    /// <summary>
    /// An item that hands its fields on as a flat name/value map.
    /// </summary>
    public interface IDataTransporter
    {
        IReadOnlyDictionary<string, object> GetValues();
    }
}
