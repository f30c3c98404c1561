/*
 * Example host: does the host service's part and no more. Reads lines "<command> [payload]" from
 * standard input and sends each to AddinManager.HandleRequest; the line "display-changed" tells
 * the display panel stand-in that the display changed instead. After each line it prints the
 * result, then, after a short pause for the monitor's background task, whether keep-alive is
 * requested and the values applied on the panel.
 */
using Lenovo.VantageService.Utilities.Addin;
using Lenovo.VantageService.Utilities.Contract;
using System;
using System.Linq;
using System.Threading;
using Stubs;
using ThinkSpectrumAddin.Entry.Manager;

namespace AddinHost
{
    public static class Program
    {
        public static void Main()
        {
            AddinManager manager = new AddinManager();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Trim().Split(' ', 2);
                if (parts[0] == "display-changed")
                {
                    DisplayPanel.ChangeDisplay();
                    Console.WriteLine("display-changed");
                }
                else if (parts[0].Length > 0)
                {
                    Response response = manager.HandleRequest(new Request { Command = parts[0], Payload = parts.Length > 1 ? parts[1] : "" });
                    Console.WriteLine(line.Trim() + ": " + (response.IsSuccess ? "succeeded" : "failed"));
                }
                Thread.Sleep(200);
                Console.WriteLine("  keep-alive requested: " + AddinEnvironment.IsKeepAliveRequested
                    + "; panel: " + string.Join(", ", DisplayPanel.Applied.Select(setting => setting.Key + "=" + setting.Value)));
            }
        }
    }
}
