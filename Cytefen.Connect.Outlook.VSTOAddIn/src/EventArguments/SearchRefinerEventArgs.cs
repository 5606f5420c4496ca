/*
 * Routed event data carrying the refiner values selected in four groups: document type, author,
 * created and type. Each list is settable and stays null until assigned.
 */
using System.Collections.Generic;
using System.Windows;

namespace Cytefen.Connect.Outlook.VSTOAddIn.EventArguments
{
  public class SearchRefinerEventArgs : RoutedEventArgs
  {
    public List<string> SelectedRefinerDocumentType { get; set; }

    public List<string> SelectedRefinerAuthor { get; set; }

    public List<string> SelectedRefinerCreated { get; set; }

    public List<string> SelectedRefinerType { get; set; }

  }
}
