/*
 * Picks a default value from the schema's Rule elements. Each rule has a Values list of strings
 * and a set of Conditions, and among matching rules the lowest numeric Priority wins. The result
 * is a list of strings, null, or an empty list, and it is returned at once through
 * Task.FromResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Outlook.VSTOAddIn.DefaultValues.Getters
{
  internal class ConditionalGetter : BaseValueGetter
  {
    public ConditionalGetter(XElement schema) : base(schema)
    {
    }

    /// <summary>
    /// A null context gives a null result without reading the schema.
    /// </summary>
    public override Task<object> GetValueAsync(DefaultValuesContext defaultValuesContext)
    {
      object conditionalValue = null;
      if (defaultValuesContext != null)
      {
        var rules = Schema.Elements("Rule");
        string allocatedPriority = string.Empty;

        foreach (XElement rule in rules)
        {
          XElement conditionsElement = rule.Element("Conditions");
          object value = new object();
          XElement valuesElement = rule.Element("Values");
          var selectedValues = new List<string>();
          if (valuesElement != null)
          {
            foreach (var valuesElementValue in valuesElement.Elements("Value"))
            {
              if (valuesElementValue != null)
                selectedValues.Add(valuesElementValue.Value);
            } 
            // A Values element with no Value children makes a matching rule yield null.
            if (selectedValues.Count > 0)
              value = selectedValues;
            else
            {
              value = null;
            }
          
            // Priority stays a string until it is compared with Convert.ToInt32, so a non-numeric
            // priority throws only when two matches are compared.
            string priority = rule.Attribute("Priority")?.Value;

            var conditions = conditionsElement?.Elements("Condition") ?? Enumerable.Empty<XElement>();
            bool isRuleMatched = false;
            // The rule matches when any condition matches; a condition of any type other than
            // FileExtension does not match.
            foreach (XElement condition in conditions)
            {
              // Every condition needs both Type and Value attributes, or reading .Value throws.
              string conditionType = condition.Attribute("Type").Value;
              string conditionValue = condition.Attribute("Value").Value;
              if (conditionType == "FileExtension")
              {
                // The lowercased extension must equal the condition value exactly, so the
                // condition value must be lowercase. If FileDetails is present, FileExtension must
                // not be null.
                if (defaultValuesContext.FileDetails != null &&
                    defaultValuesContext.FileDetails.FileExtension.ToLower() == conditionValue)
                {
                  isRuleMatched = true;
                  break;
                }
                else
                {
                  isRuleMatched = false;
                }
              }
              else
              {
                isRuleMatched = false;
              }
            }

            // The first match is always taken, and so is any match while the chosen value is null.
            // After that, a match replaces the chosen one if the chosen rule had no priority, or
            // if its own priority is smaller. Examples: priorities 2 then 1 choose the second
            // rule; none then 5 choose the second; 3 then none keep the first; a tie keeps the
            // earlier rule.
            if (isRuleMatched)
            {
              if (conditionalValue == null)
              {
                conditionalValue = value;
                allocatedPriority = priority ?? string.Empty;
              }
              else if (string.IsNullOrEmpty(allocatedPriority))
              {
                allocatedPriority = priority ?? string.Empty;
                conditionalValue = value;
              }
              else if (priority != null)
              {
                if (Convert.ToInt32(priority) < Convert.ToInt32(allocatedPriority))
                {
                  allocatedPriority = priority;
                  conditionalValue = value;
                }
              }
            }
          }
          else
          {
            // A rule with no Values element gives an empty list while no value has been chosen; it
            // never replaces a chosen value.
            conditionalValue = conditionalValue ?? selectedValues;
          }
        }
      }

      return Task.FromResult(conditionalValue);
    }

    private static class Names
    {
      public static readonly XName SourceProperty = "SourceProperty";
    }
  }
}
