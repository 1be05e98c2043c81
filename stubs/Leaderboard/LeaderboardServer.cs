// Stand-in for the web leaderboard service (/lb/<code>/add-pipe, /pipe, /pipe-get): an HTTP server on 127.0.0.1 keeping, sorting and answering scores in `|`-separated lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class LeaderboardServer
{
    class Entry
    {
        public string id;
        public double score;
        public int seconds;
        public string text;
        public string date;
    }

    readonly Dictionary<string, List<Entry>> boards = new Dictionary<string, List<Entry>>();
    readonly Dictionary<string, string> publicOf = new Dictionary<string, string>();
    TcpListener listener;

    // Each pair "private=public" makes the write code's scores readable by the public code; a code
    // not paired reads its own board.
    public LeaderboardServer(params string[] pairs)
    {
        foreach (string p in pairs)
        {
            string[] kv = p.Split('=');
            publicOf[kv[0]] = kv[1];
        }
    }

    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(Accept);
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    async Task Accept()
    {
        while (true)
        {
            TcpClient c;
            try
            {
                c = await listener.AcceptTcpClientAsync();
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            _ = Task.Run(() => Serve(c));
        }
    }

    void Serve(TcpClient c)
    {
        using (c)
        using (NetworkStream s = c.GetStream())
        {
            StreamReader r = new StreamReader(s, Encoding.ASCII);
            // A proxied request names the whole URL ("GET http://host/lb/..."), a direct one its path.
            string[] line = r.ReadLine().Split(' ');
            while (!string.IsNullOrEmpty(r.ReadLine()))
            {
            }
            string body = Answer(line[1]);
            string head = body == null ? "404 Not Found" : "200 OK";
            byte[] data = Encoding.UTF8.GetBytes(body ?? "");
            byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + head + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(h, 0, h.Length);
            s.Write(data, 0, data.Length);
        }
    }

    string Answer(string target)
    {
        int at = target.IndexOf("/lb/");
        if (at < 0)
        {
            return null;
        }
        string[] p = target.Substring(at + 4).Split('/').Select(Uri.UnescapeDataString).ToArray();
        if (p.Length < 2)
        {
            return null;
        }
        lock (boards)
        {
            string code = p[0];
            switch (p[1])
            {
                case "add-pipe":
                    if (p.Length < 4)
                    {
                        return null;
                    }
                    if (publicOf.ContainsKey(code))
                    {
                        code = publicOf[code];
                    }
                    List<Entry> b = Board(code);
                    // One entry a player: a new post replaces the old one, name and all.
                    b.RemoveAll(e => e.id == p[2]);
                    double score;
                    int seconds;
                    double.TryParse(p[3], out score);
                    int.TryParse(p.Length > 4 ? p[4] : "", out seconds);
                    b.Add(new Entry { id = p[2], score = score, seconds = seconds, text = p.Length > 5 ? p[5] : "", date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
                    return List(code);
                case "pipe":
                    return List(code);
                case "pipe-get":
                    List<Entry> all = Sorted(code);
                    int i = all.FindIndex(e => p.Length > 2 && e.id == p[2]);
                    return i < 0 ? "" : Line(all[i], i);
            }
        }
        return null;
    }

    List<Entry> Board(string code)
    {
        if (!boards.ContainsKey(code))
        {
            boards[code] = new List<Entry>();
        }
        return boards[code];
    }

    // Highest score first; the index after the date is the 0-based rank.
    List<Entry> Sorted(string code)
    {
        return Board(code).OrderByDescending(e => e.score).ThenBy(e => e.seconds).ThenBy(e => e.date).ToList();
    }

    string List(string code)
    {
        List<Entry> all = Sorted(code);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < all.Count; i++)
        {
            sb.Append(Line(all[i], i)).Append('\n');
        }
        return sb.ToString();
    }

    static string Line(Entry e, int index)
    {
        return e.id + "|" + e.score + "|" + e.seconds + "|" + e.text + "|" + e.date + "|" + index;
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        port = new LeaderboardServer(args.Skip(1).ToArray()).Start(port);
        Console.WriteLine("Leaderboard on 127.0.0.1:" + port + "; point the game at it with http_proxy=http://127.0.0.1:" + port);
        System.Threading.Thread.Sleep(-1);
    }
}
