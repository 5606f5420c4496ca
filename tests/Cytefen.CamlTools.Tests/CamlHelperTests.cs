/*
 * Checks that CamlHelper builds a CAML View element. It must carry a Scope attribute taken from
 * the ViewScope, a RowLimit, ViewFields with one FieldRef per name, and a Query/Where around the
 * given term. Defaults apply when no arguments are given, and bad input throws.
 */
using System;
using System.Linq;
using Cytefen.CamlTools;
using Xunit;

namespace Cytefen.CamlTools.Tests
{
    public class CamlHelperTests
    {
        [Fact]
        public void ViewElementHoldsScopeRowLimitFieldsAndQuery()
        {
            var term = new System.Xml.Linq.XElement("Eq", CamlHelper.CreateFieldRef("Title"), CamlHelper.CreateValueElement("A"));

            var view = CamlHelper.CreateViewElement(term, new[] { "ID", "Title" }, 100, ViewScope.ItemsRecursive);

            // ItemsRecursive is written as the Scope text Recursive.
            Assert.Equal("Recursive", (string)view.Attribute("Scope"));
            Assert.Equal("100", view.Element("RowLimit").Value);
            Assert.Equal(new[] { "ID", "Title" }, view.Element("ViewFields").Elements("FieldRef").Select(f => (string)f.Attribute("Name")));
            // The term sits under Query, then Where, unchanged.
            Assert.Equal("Title", (string)view.Element("Query").Element("Where").Element("Eq").Element("FieldRef").Attribute("Name"));
        }

        [Fact]
        public void DefaultViewIsRecursiveAllWithoutFieldsOrQuery()
        {
            // With no arguments: scope RecursiveAll, 5000 rows, and no ViewFields or Query element
            // at all.
            var view = CamlHelper.CreateViewElement();

            Assert.Equal("RecursiveAll", (string)view.Attribute("Scope"));
            Assert.Equal("5000", view.Element("RowLimit").Value);
            Assert.Null(view.Element("ViewFields"));
            Assert.Null(view.Element("Query"));
        }

        [Fact]
        public void UndefinedScopeAndNullFieldNameThrow()
        {
            // A ViewScope value the helper cannot map to Scope text must throw instead of giving a
            // view.
            Assert.Throws<ArgumentOutOfRangeException>(() => CamlHelper.CreateViewElement(viewScope: (ViewScope)42));
            Assert.Throws<ArgumentNullException>(() => CamlHelper.CreateFieldRef(null));
        }
    }
}
