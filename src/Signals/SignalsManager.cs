/*
 * A single shared instance holds the list of strings given to SetSignals, keeping the caller's
 * list object itself rather than a copy.
 */
using System.Collections.Generic;

namespace WorldBuilder.Signals
{
    public class SignalsManager
    {
        private List<string> m_Signals = new List<string>();

        public static SignalsManager Instance { get; } = new SignalsManager();

        public void SetSignals(List<string> signals)
        {
            m_Signals = signals;
        }
    }
}
