using System;
using System.Threading;

namespace Cytefen.InParallel.Random;

/// <summary>
/// A random number source that can be called from any thread: each thread gets its own
/// System.Random, seeded from one shared generator so threads started together differ.
/// </summary>
public static class ThreadSafeRandom
{
    private static readonly System.Random SeedSource = new();

    private static readonly ThreadLocal<System.Random> PerThreadRandom = new(() =>
    {
        int seed;
        lock (SeedSource)
        {
            seed = SeedSource.Next();
        }
        return new System.Random(seed);
    });

    /// <summary>
    /// Returns a random integer that is at least minValue and less than maxValue.
    /// </summary>
    public static int Next(int minValue, int maxValue) => PerThreadRandom.Value.Next(minValue, maxValue);
}
