// Stand-in for the Icy Words installer that the update server hands out (apps/icy_words/setup.exe).
// serve.sh builds it when the server starts. It installs nothing: it only reports that it ran, on its
// output and in setup.log beside itself.
using System;
using System.IO;

class Setup
{
    static void Main()
    {
        string exe = typeof(Setup).Assembly.Location;
        string report = "Icy Words setup stand-in ran: " + exe;
        Console.WriteLine(report);
        File.AppendAllText(Path.Combine(Path.GetDirectoryName(exe), "setup.log"), report + Environment.NewLine);
    }
}
