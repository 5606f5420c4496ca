/*
 * Mutable holder for one metadata field, implementing this namespace's IField. The plain IField
 * resolves here, so the imported location-data IField is written out in full on LocationDataField.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.Connect.DataProvider.Base
{
    public class Field : IField
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public bool Required { get; set; }
        public List<string> ChoiceFieldValues { get; set; }
        public string WebUrl { get; set; }
        public Cytefen.LocationData.Abstraction.Schema.Information.IField LocationDataField { get; set; }
    }
}
