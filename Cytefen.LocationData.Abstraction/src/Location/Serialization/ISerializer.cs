using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Location.Serialization
{
    /// <summary>
    /// Serialize and DeSerialize are meant to form a pair; the output of one should be readable by
    /// the other.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Serializes a <see cref="ILocationInformation"/>
        /// </summary>
        /// <param name="information">The information to serialize</param>
        [NotNull]
        XElement Serialize(ILocationInformation information);

        /// <summary>
        /// Deserializes a <see cref="ILocationInformation"/>
        /// </summary>
        /// <param name="value">Xml with the information</param>
        [NotNull]
        ILocationInformation DeSerialize(XElement value);
    }
}
