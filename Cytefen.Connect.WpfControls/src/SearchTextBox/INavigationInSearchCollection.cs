/*
 * Wraps a settable list of navigation entries with add and remove methods.
 */
using System.Windows;
using Microsoft.Toolkit.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using Cytefen.Connect.WpfControls.FileOpenDetails;

namespace Cytefen.Connect.WpfControls.SearchTextBox
{
    public interface INavigationInSearchCollection : IEnumerable
    {
        List<INavigationInSearch> ListOfNavigationInSearch { get; set; }
        void Add(INavigationInSearch item);
        void Remove(INavigationInSearch item);
        /// <summary>
        /// Hides IEnumerable.GetEnumerator so foreach yields typed entries through the list's
        /// struct enumerator.
        /// </summary>
        new List<INavigationInSearch>.Enumerator GetEnumerator();
    }
}
