/*
 * A do-nothing ITimeTaker: Start, Stop and AddHappening have no effect, and nothing is kept, so
 * GetHappenings always yields an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Logging.Benchmark
{
    [Obsolete]
    public sealed class NullTimeTaker : ITimeTaker
    {
        public void AddHappening(string description)
        {
        }

        public IEnumerable<Tuple<long, string>> GetHappenings()
        {
            return Enumerable.Empty<Tuple<long, string>>();
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
