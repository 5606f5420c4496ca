/*
 * Holds a file's name and extension both in typed properties and in Values under the same names.
 * ConditionalGetter reads FileExtension directly and lowercases it, so that property must be set
 * whenever FileDetails is present.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues
{
  public class FileDetails
  {
    private string _fileName;

    private string _fileExtension;

    public FileDetails()
    {
      Values = new Dictionary<string, object>();
    }

    public Dictionary<string, object> Values { get; }

    public string FileName
    {
      get
      {
        return _fileName;
      }

      set
      {
        _fileName = value;
        // The first set adds the key and later sets overwrite it; FileExtension works the same
        // way.
        if (!Values.ContainsKey("FileName"))
        {
          Values.Add("FileName", value);
        }
        else
        {
          Values["FileName"] = value;
        }
      }
    }

    public string FileExtension
    {
      get
      {
        return _fileExtension;
      }

      set
      {
        _fileExtension = value;
        if (!Values.ContainsKey("FileExtension"))
        {
          Values.Add("FileExtension", value);
        }
        else
        {
          Values["FileExtension"] = value;
        }
      }
    }
  }
}
