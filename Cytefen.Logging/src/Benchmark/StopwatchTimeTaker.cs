/*
 * Records happenings against one Stopwatch: each AddHappening stores the ticks elapsed so far with
 * its description, while Start and Stop pause or resume the clock without resetting it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Cytefen.Logging.Benchmark
{
    [Obsolete]
    public class StopwatchTimeTaker : ITimeTaker
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly IList<Tuple<long, string>> _happenings = new List<Tuple<long, string>>();

        public void AddHappening(string description)
        {
            // These are Stopwatch ticks, in units of Stopwatch.Frequency and not TimeSpan ticks;
            // before the first Start they read zero.
            _happenings.Add(new Tuple<long, string>(_stopwatch.ElapsedTicks, description));
        }

        public IEnumerable<Tuple<long, string>> GetHappenings()
        {
            // Returns the live list, so later additions show up through a reference obtained
            // earlier.
            return _happenings;
        }

        public void Start()
        {
            _stopwatch.Start();
        }

        public void Stop()
        {
            _stopwatch.Stop();
        }
    }
}
