/*
 * Tests the shared CacheManager.Current: adding, typed reads, removal by key and by key prefix,
 * and parent keys that a child entry depends on. Because Current is shared, each test uses its own
 * key prefix, so the prefix removal here cannot reach the other test's keys.
 */
using System.Collections.Generic;
using Xunit;

namespace Cytefen.Connect.Common.Tests
{
    public class CacheManagerTests
    {
        [Fact]
        public void AddGetAndRemoveByPrefix()
        {
            var cache = CacheManager.Current;
            Assert.True(cache.AddOrUpdate("CmTest_Cust_1", "one"));
            Assert.True(cache.AddOrUpdate("cmtest_CUST_2", 2));
            Assert.True(cache.AddOrUpdate("CmTest_Other", "keep"));

            Assert.True(cache.TryGet("CmTest_Cust_1", out string one));
            Assert.Equal("one", one);
            // A stored item of another type is reported as missing.
            Assert.False(cache.TryGet("cmtest_CUST_2", out string _));

            // The prefix differs in case from both Cust keys yet removes both, so key matching
            // ignores case. CmTest_Other lacks the prefix and stays.
            Assert.True(cache.TryRemoveByStartWith("CMTEST_cust"));

            Assert.False(cache.Contains("CmTest_Cust_1"));
            Assert.False(cache.Contains("cmtest_CUST_2"));
            Assert.True(cache.TryGet("CmTest_Other", out string other));
            Assert.Equal("keep", other);
            Assert.True(cache.TryRemove("CmTest_Other"));
            Assert.False(cache.Contains("CmTest_Other"));
        }

        [Fact]
        public void ChildNeedsItsParentAndLeavesWithIt()
        {
            var cache = CacheManager.Current;
            // Its parent is not cached yet, so the child is refused: the call returns false and
            // nothing is stored.
            Assert.False(cache.AddOrUpdate("CmDep_Child", "c", parentCache: new List<string> { "CmDep_Parent" }));
            Assert.False(cache.Contains("CmDep_Child"));

            cache.AddOrUpdate("CmDep_Parent", "p");
            Assert.True(cache.AddOrUpdate("CmDep_Child", "c", parentCache: new List<string> { "CmDep_Parent" }));
            Assert.True(cache.Contains("CmDep_Child"));

            // Removing the parent also removes the child that depends on it.
            cache.TryRemove("CmDep_Parent");
            Assert.False(cache.Contains("CmDep_Child"));
        }
    }
}
