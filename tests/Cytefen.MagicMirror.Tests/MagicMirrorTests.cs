/*
 * Exercises the reflection helpers: AssemblyIndexer finding types by full or short name,
 * InstanceCreator filling a constructor argument and a settable property from one dictionary, and
 * ValueConverter coercing strings and other numeric types. The two Twin classes at the end give
 * the short name Twin two matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.MagicMirror;
using Cytefen.MagicMirror.AssemblyIndexerObjects;
using Xunit;

namespace Cytefen.MagicMirror.Tests
{
    public class MirrorPerson
    {
        public MirrorPerson(string name) { Name = name; }

        public string Name { get; }

        public int Age { get; set; }
    }

    public class MagicMirrorTests
    {
        [Fact]
        public void FindsTypeByNameAndRejectsAmbiguousName()
        {
            var found = AssemblyIndexer.FindType("Cytefen.MagicMirror.Tests.MirrorPerson");

            Assert.Equal(typeof(MirrorPerson), found.Type);
            // A short name that matches types in two namespaces throws, and the exception carries
            // the name asked for and both candidates.
            var error = Assert.Throws<UnambiguousTypeException>(() => AssemblyIndexer.FindType("Twin"));
            Assert.Equal("Twin", error.TargetTypeIdentifier);
            Assert.Equal(2, error.PossibleMatches.Count);
        }

        [Fact]
        public void CreatesInstanceThroughConstructorAndProperties()
        {
            // Key casing differs from the constructor parameter and the property;
            // OrdinalIgnoreCase lets both match. Name has no setter, so it can only be filled
            // through the constructor.
            var values = new Dictionary<string, object> { ["name"] = "Ada", ["AGE"] = 36 };

            var person = InstanceCreator.CreateInstance<MirrorPerson>(
                AssemblyIndexer.GetTypeDetails(typeof(MirrorPerson)), values, StringComparer.OrdinalIgnoreCase);

            Assert.Equal("Ada", person.Name);
            Assert.Equal(36, person.Age);
        }

        [Fact]
        public void ConvertsValuesAndLists()
        {
            Assert.Equal(42, ValueConverter.ConvertValue<int>("42"));
            Assert.Equal("7", ValueConverter.ConvertValue<string>(7));
            // A string and a long both end up as int.
            Assert.Equal(new[] { 1, 2 }, ValueConverter.ConvertEnumerable<int>(new object[] { "1", 2L }).ToArray());
        }
    }
}

namespace Cytefen.MagicMirror.Tests.A { public class Twin { } }

namespace Cytefen.MagicMirror.Tests.B { public class Twin { } }
