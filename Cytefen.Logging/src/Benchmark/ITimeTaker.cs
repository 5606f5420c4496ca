/*
 * Contract for a timer that records described happenings as pairs of elapsed tick count and text.
 */
using System;
using System.Collections.Generic;

namespace Cytefen.Logging.Benchmark
{
    [Obsolete]
    public interface ITimeTaker
    {
        void Start();
        void Stop();
        void AddHappening(string description);
        IEnumerable<Tuple<long, string>> GetHappenings();
    }
}
