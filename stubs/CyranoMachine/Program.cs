// Stand-in for a Cyrano scoring machine, used for runs and tests (not a real machine's firmware).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ValneTix.Cyrano;

static class Program
{
    const string Usage = "usage: CyranoMachine.exe --address 127.0.0.2 --port 50110 --strip 1 [--manager 127.0.0.1:50100] [--version 1.0|1.1]";
    const string Help = "commands: next | prev | info F|H|P|W [lscore rscore] [ly= lr= ry= rr= lp= rp= llight= rlight= lwhite= rwhite="
        + " pri=L|R|N clock=m:ss period= lres= rres=] | end lscore rscore [pri= lstate=V|D|A|E rstate=] | swap | raw <text> | quit";

    static UdpClient s_udp;
    static IPEndPoint s_mgr;
    static string s_strip = "1";
    static CyranoVersion s_ver = CyranoVersion.Cyrano10;
    static CyranoMessage s_bout;    // the bout the last DISP loaded (at first an empty one)
    static readonly object s_lock = new object();

    static int Main(string[] args)
    {
        string addr = "127.0.0.2", mgr = "127.0.0.1:" + CyranoConnection.kCyranoPort;
        int port = 50110;
        for (int i = 0; i < args.Length; i += 2)
        {
            string v = i + 1 < args.Length ? args[i + 1] : null;
            switch (v == null ? "" : args[i])
            {
                case "--address": addr = v; break;
                case "--port": port = int.Parse(v); break;
                case "--strip": s_strip = v; break;
                case "--manager": mgr = v; break;
                case "--version": s_ver = v == "1.1" ? CyranoVersion.Cyrano11 : CyranoVersion.Cyrano10; break;
                default: Console.Error.WriteLine(Usage); return 2;
            }
        }
        if (port == CyranoConnection.kCyranoPort)
        {
            Console.Error.WriteLine("port {0} is the manager's: give the machine another one", port);
            return 2;
        }
        string[] hostPort = mgr.Split(':');
        s_mgr = new IPEndPoint(IPAddress.Parse(hostPort[0]), hostPort.Length > 1 ? int.Parse(hostPort[1]) : CyranoConnection.kCyranoPort);

        // the library logs unreadable messages through log4net: show its warnings
        log4net.Config.BasicConfigurator.Configure(new log4net.Appender.ConsoleAppender
            { Layout = new log4net.Layout.SimpleLayout(), Threshold = log4net.Core.Level.Warn });

        s_udp = new UdpClient(new IPEndPoint(IPAddress.Parse(addr), port));
        s_bout = new CyranoMessage(s_ver, CyranoCommand.Info, s_strip, "", 0)
            { Stopwatch = new CyranoTime(3, 0), State = CyranoMachineState.WaitingForNewBout };
        new Thread(Listen) { IsBackground = true }.Start();
        Console.WriteLine("machine: strip {0} on {1}:{2}, manager {3}, {4}", s_strip, addr, port, s_mgr, s_ver);
        Console.WriteLine(Help);

        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try { lock (s_lock) Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        s_udp.Close();
        return 0;
    }

    static void Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (w.Length == 0 ? "" : w[0].ToLowerInvariant())
        {
            case "": break;
            case "next": Send(Make(CyranoCommand.Next)); break;
            case "prev": Send(Make(CyranoCommand.Previous)); break;
            case "info": Info(w, false); break;
            case "end": Info(w, true); break;
            case "swap": s_bout.SwapFencers(); Console.WriteLine("   swapped: " + Summary(s_bout)); break;
            // raw sends any text unparsed, so a run can feed the manager messages that no real
            // machine would build.
            case "raw": SendText(line.Length > 4 ? line.Substring(4) : "", s_mgr); break;
            default: Console.WriteLine(Help); break;
        }
    }

    static readonly Dictionary<string, CyranoMachineState> States = new Dictionary<string, CyranoMachineState>
    {
        ["F"] = CyranoMachineState.Fencing, ["H"] = CyranoMachineState.Halted, ["P"] = CyranoMachineState.OnBreak,
        ["W"] = CyranoMachineState.WaitingForNewBout, ["E"] = CyranoMachineState.EndingBout,
    };
    static readonly Dictionary<string, CyranoScoreState> ScoreStates = new Dictionary<string, CyranoScoreState>
    {
        ["V"] = CyranoScoreState.Victory, ["D"] = CyranoScoreState.Defeat, ["A"] = CyranoScoreState.Withdrawal,
        ["E"] = CyranoScoreState.Exclusion, ["U"] = CyranoScoreState.Undefined,
    };

    // INFO on the current bout: "info <state> [l r] [k=v..]", or "end l r [k=v..]" (state E)
    static void Info(string[] w, bool end)
    {
        CyranoMessage b = s_bout;
        CyranoFencer L = b.LeftFencer, R = b.RightFencer;
        if (!end && (w.Length < 2 || !States.ContainsKey(w[1].ToUpperInvariant()))) throw new ArgumentException("info F|H|P|W [lscore rscore] [key=value..]");
        int[] sc = w.Skip(end ? 1 : 2).Where(x => !x.Contains('=')).Select(int.Parse).ToArray();
        if (sc.Length == 2) { L.Score = sc[0]; R.Score = sc[1]; }
        else if (sc.Length != 0 || end) throw new ArgumentException("give both scores: left right");
        b.State = States[end ? "E" : w[1].ToUpperInvariant()];

        bool lset = false, rset = false;
        foreach (string[] kv in w.Skip(1).Where(x => x.Contains('=')).Select(x => x.Split(new[] { '=' }, 2)))
        {
            string k = kv[0].ToLowerInvariant(), v = kv[1].ToUpperInvariant();
            CyranoFencer f = k[0] == 'l' ? L : R;
            switch (k == "pri" || k == "clock" || k == "period" ? k : k[0] == 'l' || k[0] == 'r' ? k.Substring(1) : "?")
            {
                case "y": f.NumYellowCards = int.Parse(v); break;
                case "r": f.NumRedCards = int.Parse(v); break;
                case "p": f.NumPCards = int.Parse(v); break;
                case "light": f.ScoreLightOn = v == "1"; break;
                case "white": f.WhiteLightOn = v == "1"; break;
                case "res": f.IntroReserve = v; break;          // "R": a reserve request
                case "state": f.ScoreState = ScoreStates[v]; if (f == L) lset = true; else rset = true; break;
                case "pri": b.Priority = v == "L" ? CyranoPriority.Left : v == "R" ? CyranoPriority.Right : CyranoPriority.None; break;
                case "clock": string[] t = v.Split(':'); b.Stopwatch = new CyranoTime(int.Parse(t[0]), int.Parse(t[1])); break;
                case "period": b.EncounterNum = int.Parse(v); break;   // the program reads the period from EncounterNum
                default: throw new ArgumentException("unknown option " + k);
            }
        }
        if (end)
        {
            // V for the higher score, D for the lower; a tie goes to the fencer with priority
            int d = (L.Score ?? 0) - (R.Score ?? 0);
            // With equal scores and no priority, both sides get U and the tie is sent as it is. In
            // a real bout priority decides a tie, and here it does so only when pri= was given.
            if (d == 0) d = b.Priority == CyranoPriority.Left ? 1 : b.Priority == CyranoPriority.Right ? -1 : 0;
            if (!lset) L.ScoreState = ScoreStates[d > 0 ? "V" : d < 0 ? "D" : "U"];
            if (!rset) R.ScoreState = ScoreStates[d < 0 ? "V" : d > 0 ? "D" : "U"];
        }
        Send(Make(CyranoCommand.Info));
    }

    // a message carrying the current bout; the fencers' IDs go back as received (IncomingID, ID 0)
    static CyranoMessage Make(CyranoCommand cmd)
    {
        var m = new CyranoMessage(s_ver, cmd, s_strip, s_bout.Weapon, s_bout.EventID);
        Copy(s_bout, m);
        Copy(s_bout.LeftFencer, m.LeftFencer);
        Copy(s_bout.RightFencer, m.RightFencer);
        m.Version = s_ver;
        m.NameMaxLen = 99;
        return m;
    }

    static void Copy<T>(T from, T to)
    {
        foreach (var p in typeof(T).GetProperties().Where(p => p.GetSetMethod() != null))
            p.SetValue(to, p.GetValue(from));
    }

    static void Listen()
    {
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            string text;
            try { text = Encoding.ASCII.GetString(s_udp.Receive(ref from)); }
            catch (SocketException e) { Console.WriteLine("receive: " + e.Message); continue; }
            catch (ObjectDisposedException) { return; }
            lock (s_lock)
            {
                Console.WriteLine("<< {0}: {1}", from, text);
                CyranoMessage[] msgs;
                try { msgs = CyranoMessage.Parse(text, from.Address.ToString()); }
                catch (Exception e) { Console.WriteLine("   unreadable: " + e.Message); continue; }
                if (msgs.Length == 0) Console.WriteLine("   (no Cyrano message in it)");
                foreach (CyranoMessage m in msgs)
                {
                    Console.WriteLine("   " + Summary(m));
                    if (m.Command == CyranoCommand.Display)
                    {
                        if (m.StripNum != s_strip) Console.WriteLine("   note: DISP for strip {0}, this machine is strip {1}", m.StripNum, s_strip);
                        s_bout = m;     // load the bout as a machine would
                        if (m.Stopwatch == null) m.Stopwatch = new CyranoTime(3, 0);
                        if (m.State == null) m.State = CyranoMachineState.Halted;
                    }
                    if (m.Command == CyranoCommand.Hello || m.Command == CyranoCommand.Display)
                        Send(new CyranoMessage(s_ver, CyranoCommand.Acknowledge, s_strip, m.Weapon, m.EventID), from);
                }
            }
        }
    }

    static void Send(CyranoMessage m, IPEndPoint to = null)
    {
        SendText(m.ToString(), to ?? s_mgr, Summary(m));
    }

    static void SendText(string text, IPEndPoint to, string summary = null)
    {
        Console.WriteLine(">> {0}: {1}", to, text);
        if (summary != null) Console.WriteLine("   " + summary);
        byte[] b = Encoding.ASCII.GetBytes(text);
        s_udp.Send(b, b.Length, to);
    }

    static string Summary(CyranoMessage m)
    {
        string head = m.ToString().Split('|')[2] + " strip " + m.StripNum;    // the command as on the wire
        if (m.Command == CyranoCommand.Hello) return head + " ev " + m.EventID;
        if (m.Command == CyranoCommand.Acknowledge || m.Command == CyranoCommand.NotAcknowledge) return head;
        return string.Format("{0} ev {1} {2} round {3} pool/table {4} seq {5} enc {6} state {7} clock {8} pri {9} | left {10} | right {11}",
            head, m.EventID, m.IsTeam == true ? "team" : "indiv", m.RoundNum, m.PoolTableNum, m.SequenceNum, m.EncounterNum,
            m.State?.ToString() ?? "-", m.Stopwatch?.ToString() ?? "-", m.Priority, Fencer(m.LeftFencer), Fencer(m.RightFencer));
    }

    static string Fencer(CyranoFencer f)
    {
        return string.Format("id {0} \"{1}\" {2} score {3} {4} y{5} r{6}{7}{8}{9}{10}",
            f.IncomingID ?? (f.ID != 0 ? f.ID.ToString() : "-"), f.Name, f.Country, f.Score, f.ScoreState,
            f.NumYellowCards, f.NumRedCards, f.NumPCards != null ? " p" + f.NumPCards : "",
            f.ScoreLightOn == true ? " LIGHT" : "", f.WhiteLightOn == true ? " white" : "",
            string.IsNullOrEmpty(f.IntroReserve) ? "" : " reserve " + f.IntroReserve);
    }
}
