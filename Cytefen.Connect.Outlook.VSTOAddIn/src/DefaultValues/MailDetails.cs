/*
 * Stores email fields for default values in Values under each property's name. The properties have
 * no getters, so Values is the only way to read them. EmailDate is stored as a boxed DateTime and
 * the rest as strings.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues
{
  public class MailDetails
  {
    public MailDetails()
    {
      Values = new Dictionary<string, object>();
    }
    
    /// <summary>
    /// Created in the constructor and get-only, so it is never null.
    /// </summary>
    [NotNull]    
    public Dictionary<string, object> Values { get; }

    public DateTime EmailDate
    {
      set
      {
        // The first set adds the key and later sets overwrite it; every setter below works the
        // same way.
        if (!Values.ContainsKey("EmailDate"))
        {
          Values.Add("EmailDate", value);
        }
        else
        {
          Values["EmailDate"] = value;
        }
      }
    }

    /// <summary>
    /// The factory sets this to the EmailDirection member name, for example "Incoming".
    /// </summary>
    public string Direction
    {
      set
      {
        if (!Values.ContainsKey("Direction"))
        {
          Values.Add("Direction", value);
        }
        else
        {
          Values["Direction"] = value;
        }
      }
    }

    /// <summary>
    /// The To, CC and BCC recipients are each stored as the single string taken from the email
    /// data.
    /// </summary>
    public string ReceiverAddresses
    {
      set
      {
        if (!Values.ContainsKey("ReceiverAddresses"))
        {
          Values.Add("ReceiverAddresses", value);
        }
        else
        {
          Values["ReceiverAddresses"] = value;
        }
      }
    }

    public string ReceiverCCAddresses
    {
      set
      {
        if (!Values.ContainsKey("ReceiverCCAddresses"))
        {
          Values.Add("ReceiverCCAddresses", value);
        }
        else
        {
          Values["ReceiverCCAddresses"] = value;
        }
      }
    }

    public string ReceiverBCCAddresses
    {
      set
      {
        if (!Values.ContainsKey("ReceiverBCCAddresses"))
        {
          Values.Add("ReceiverBCCAddresses", value);
        }
        else
        {
          Values["ReceiverBCCAddresses"] = value;
        }
      }
    }

    public string SenderAddress
    {
      set
      {
        if (!Values.ContainsKey("SenderAddress"))
        {
          Values.Add("SenderAddress", value);
        }
        else
        {
          Values["SenderAddress"] = value;
        }
      }
    }

    public string MessageId
    {
      set
      {
        if (!Values.ContainsKey("MessageId"))
        {
          Values.Add("MessageId", value);
        }
        else
        {
          Values["MessageId"] = value;
        }
      }
    }

    public string Name
    {
      set
      {
        if (!Values.ContainsKey("Name"))
        {
          Values.Add("Name", value);
        }
        else
        {
          Values["Name"] = value;
        }
      }
    }

    public string Title
    {
      set
      {
        if (!Values.ContainsKey("Title"))
        {
          Values.Add("Title", value);
        }
        else
        {
          Values["Title"] = value;
        }
      }
    }
  }
}
