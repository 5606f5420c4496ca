/*
 * Contract for a metadata field; LocationDataField is fully qualified because the imported
 * location-data namespace also declares an IField.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.DataProvider.Base
{
    public interface IField
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string Type { get; set; }
        string Value { get; set; }
        bool Required { get; set; }
        List<string> ChoiceFieldValues { get; set; }
        string WebUrl { get; set; }
        Cytefen.LocationData.Abstraction.Schema.Information.IField LocationDataField { get; set; }
    }
}
