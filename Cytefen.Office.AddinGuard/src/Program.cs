/*
 * Runs the three registry steps in order and exits. Any exception is swallowed, so a step that
 * throws skips the later ones and nothing is reported.
 */
using System;

namespace Cytefen.Office.AddinGuard
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {

                DisabledOfficeAddins.DeleteAllDisabledCytefenAddinRegistryValues();
                DisabledOfficeAddins.EnsureOfAllCytefenConnectAddinsInDoNotDisableAddinList();
                DisabledOfficeAddins.EnsureLoadBehaviorOfAllCytefenConnectAddins();
            }
            catch (Exception)
            {
            }
        }
    }
}
