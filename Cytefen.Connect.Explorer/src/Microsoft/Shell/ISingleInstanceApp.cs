/*
 * Contract through which an app receives a list of command-line argument strings and reports a
 * Boolean result.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.HandlerFunctions;



namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        Boolean SignalExternalCommandLineArgs(IList<String> args);
    }
}
