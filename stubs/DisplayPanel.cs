/*
 * Stand-in for the display panel, a device that is not on these machines. Whether the panel needs
 * PSR comes from the environment variable DISPLAY_PANEL_PSR=1. Apply records a value as applied;
 * ChangeDisplay acts like a mode change: it clears what was applied and raises DisplayChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Stubs
{
    public static class DisplayPanel
    {
        private static readonly ConcurrentDictionary<string, string> m_Applied = new ConcurrentDictionary<string, string>();

        public static event EventHandler DisplayChanged;

        public static bool IsPSRRequired { get => Environment.GetEnvironmentVariable("DISPLAY_PANEL_PSR") == "1"; }

        public static IReadOnlyDictionary<string, string> Applied { get => m_Applied; }

        public static void Apply(string name, string value)
        {
            m_Applied[name] = value;
        }

        public static void ChangeDisplay()
        {
            m_Applied.Clear();
            DisplayChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
