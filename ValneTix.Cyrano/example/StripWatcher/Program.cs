// The ValneTix.Cyrano library's example: print what scoring machines broadcast for one strip.
// Usage: mono StripWatcher.exe <strip|*> [port]   ("*" watches every strip; the port defaults to 50101)
using System;
using System.Threading;
using ValneTix.Cyrano;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || args.Length > 2)
        {
            Console.Error.WriteLine("usage: StripWatcher.exe <strip|*> [port]");
            return 2;
        }

        var listener = new CyranoMulticastListener { StripNum = args[0], AllStrips = args[0] == "*" };
        listener.OnDisplayChange += Print;
        listener.Connect(args.Length > 1 ? int.Parse(args[1]) : CyranoMulticastBroadcaster.kBroadcastPort);
        Console.WriteLine("watching strip {0} on {1}:{2} (Ctrl+C ends)",
            args[0], CyranoMulticastBroadcaster.kBroadcastAddress, listener.Port);

        // the listener calls Print from its own thread until the program is stopped
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    static void Print(CyranoMessage m)
    {
        CyranoFencer l = m.LeftFencer, r = m.RightFencer;
        Console.WriteLine("strip {0} | {1} {2} | left {3} {4} | right {5} {6} | lights {7} {8}",
            m.StripNum, m.State?.ToString() ?? "-", m.Stopwatch?.ToString() ?? "-",
            l.Name, l.Score, r.Name, r.Score, Lamp(l, "red"), Lamp(r, "green"));
    }

    // the left fencer's score light is red, the right one's green; a white light is an off-target hit
    static string Lamp(CyranoFencer f, string color)
    {
        string s = (f.ScoreLightOn == true ? "+" + color : "") + (f.WhiteLightOn == true ? "+white" : "");
        return s == "" ? "-" : s.Substring(1);
    }
}
