// Stand-in for the dreamlo leaderboard web service, which can't be had here: a small HTTP server on
// 127.0.0.1 that keeps its boards in memory, one per code. It is reached as an HTTP proxy (the
// request line carries the whole http://dreamlo.com/... URL), so the game's URLs stay as they are.
// Written from what TM_LeaderboardManager and TM_LeaderboardEntry ask and read:
//   .../lb/CODE/add-pipe/NAME/VAL1/VAL2[/VAL3]  stores the entry (a name keeps its best score), answers its row
//   .../lb/CODE/pipe/                           all rows, best first, at most 100
//   .../lb/CODE/pipe/START/COUNT                that slice of them
//   .../lb/CODE/pipe-get/NAME                   that name's row
// A row is NAME|VAL1|VAL2|VAL3|DATE|RANK and ends in a newline; ranks count from 1.
// Start: dotnet run --project stubs/Leaderboard -- PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class LeaderboardService
{
    class Entry
    {
        public string Name, Val3;
        public int Val1, Val2;
        public DateTime Date;
    }

    readonly Dictionary<string, List<Entry>> boards = new Dictionary<string, List<Entry>>();
    readonly TcpListener listener;

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    /// <summary>Serves on 127.0.0.1 at the port (0 takes a free one) on a background thread.</summary>
    public LeaderboardService(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        LeaderboardService service = new LeaderboardService(args.Length > 0 ? int.Parse(args[0]) : 8077);
        Console.WriteLine("leaderboard stand-in on 127.0.0.1:" + service.Port);
        Thread.Sleep(Timeout.Infinite);
    }

    void Serve()
    {
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                try
                {
                    Handle(client.GetStream());
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("leaderboard: " + e.Message);
                }
            }
        }
    }

    void Handle(NetworkStream stream)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] requestLine = (reader.ReadLine() ?? string.Empty).Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        string path = new Uri(new Uri("http://localhost"), requestLine.Length > 1 ? requestLine[1] : "/").AbsolutePath;
        string body;
        lock (boards)
        {
            body = Answer(path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray());
        }
        byte[] content = Encoding.UTF8.GetBytes(body);
        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " +
            content.Length + "\r\nConnection: close\r\n\r\n"));
        stream.Write(content);
    }

    /// <summary>Parts of the path: lb, CODE, the request, then its arguments.</summary>
    string Answer(string[] parts)
    {
        if (parts.Length < 3 || parts[0] != "lb")
        {
            return string.Empty;
        }
        if (!boards.TryGetValue(parts[1], out List<Entry> board))
        {
            boards[parts[1]] = board = new List<Entry>();
        }

        switch (parts[2])
        {
            case "add-pipe":
                Entry entry = board.Find(e => e.Name == parts[3]);
                if (entry == null)
                {
                    board.Add(entry = new Entry { Name = parts[3], Val1 = int.MinValue });
                }
                int val1 = int.Parse(parts[4]);
                if (val1 > entry.Val1)
                {
                    entry.Val1 = val1;
                    entry.Val2 = int.Parse(parts[5]);
                    entry.Val3 = parts.Length > 6 ? parts[6] : string.Empty;
                    entry.Date = DateTime.UtcNow;
                }
                return Rows(board, e => e == entry);
            case "pipe":
                int start = parts.Length > 3 ? int.Parse(parts[3]) : 0;
                int count = parts.Length > 4 ? int.Parse(parts[4]) : 100;
                return Rows(board, (e, rank) => rank > start && rank <= start + count);
            case "pipe-get":
                return Rows(board, e => e.Name == parts[3]);
        }
        return string.Empty;
    }

    static string Rows(List<Entry> board, Func<Entry, bool> which)
    {
        return Rows(board, (e, rank) => which(e));
    }

    /// <summary>Best first; equal scores keep the order they arrived in.</summary>
    static string Rows(List<Entry> board, Func<Entry, int, bool> which)
    {
        StringBuilder rows = new StringBuilder();
        int rank = 0;
        foreach (Entry e in board.OrderByDescending(e => e.Val1))
        {
            rank++;
            if (which(e, rank))
            {
                rows.Append($"{e.Name}|{e.Val1}|{e.Val2}|{e.Val3}|{e.Date:yyyy-MM-dd HH:mm:ss}|{rank}\n");
            }
        }
        return rows.ToString();
    }
}
