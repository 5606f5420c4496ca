/*
 * Holds contact defaults twice, in typed properties and in Values keyed by property name, so
 * getters can look a value up by a string from a schema. Each setter writes both places. A key
 * appears in Values only once its property has been set, even if it was set to null.
 */
using System.Collections.Generic;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues
{
  public class ContactDetails
  {
    private string _contactPerson;

    private string _contactPersonId;

    private string _contactCompany;

    private string _contactCompanyId;

    public ContactDetails()
    {
      // Values is get-only and created here, so it is never null and never replaced.
      Values = new Dictionary<string, object>();    
    }

    public Dictionary<string, object> Values { get; }

    public string ContactPerson
    {
      get
      {
        return _contactPerson;
      }

      set
      {
        _contactPerson = value;
        // The first set adds the key and later sets overwrite it; the other three setters follow
        // the same pattern.
        if (!Values.ContainsKey("ContactPerson"))
        {
          Values.Add("ContactPerson", value);
        }
        else
        {
          Values["ContactPerson"] = value;
        }
      }
    }

    public string ContactPersonId
    {
      get
      {
        return _contactPersonId;
      }

      set
      {
        _contactPersonId = value;
        if (!Values.ContainsKey("ContactPersonId"))
        {
          Values.Add("ContactPersonId", value);
        }
        else
        {
          Values["ContactPersonId"] = value;
        }
      }
    }

    public string ContactCompany
    {
      get
      {
        return _contactCompany;
      }

      set
      {
        _contactCompany = value;
        if (!Values.ContainsKey("ContactCompany"))
        {
          Values.Add("ContactCompany", value);
        }
        else
        {
          Values["ContactCompany"] = value;
        }
      }
    }

    public string ContactCompanyId
    {
      get
      {
        return _contactCompanyId;
      }

      set
      {
        _contactCompanyId = value;
        if (!Values.ContainsKey("ContactCompanyId"))
        {
          Values.Add("ContactCompanyId", value);
        }
        else
        {
          Values["ContactCompanyId"] = value;
        }
      }
    }
  }
}
