/*
 * Exposes a mutable list of folder names with Add and Remove, and with a typed enumerator that
 * foreach binds to directly.
 */
using System.Collections;
using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Recommendations
{
    public interface IFolderCollection : IEnumerable
    {
        void Add(IFolderName item);
        void Remove(IFolderName item);
        List<IFolderName>.Enumerator GetEnumerator();
        List<IFolderName> FolderName { get; set; }
    }
}
