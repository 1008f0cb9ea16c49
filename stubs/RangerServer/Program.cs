// Stands in for the game's battle server and its time API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class RangerServer
{
    class Player
    {
        public string id, name;
        public StreamWriter writer;
        public Room room;
    }

    class Room
    {
        public string id;
        public List<Player> players = new List<Player>();
    }

    static readonly object gate = new object();
    static readonly Dictionary<string, Player> waiting = new Dictionary<string, Player>();
    static int roomCount;

    public static void Main(string[] args)
    {
        int battlePort = args.Length > 0 ? int.Parse(args[0]) : 7070;
        int timePort = args.Length > 1 ? int.Parse(args[1]) : 7071;
        Start(battlePort, timePort);
        Console.WriteLine("RangerServer listening on 127.0.0.1:" + battlePort + " and :" + timePort);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(int battlePort, int timePort)
    {
        TcpListener battle = new TcpListener(IPAddress.Loopback, battlePort);
        battle.Start();
        HttpListener time = new HttpListener();
        time.Prefixes.Add("http://127.0.0.1:" + timePort + "/");
        time.Start();
        Run(() =>
        {
            while (true)
            {
                TcpClient client = battle.AcceptTcpClient();
                Run(() => Serve(client));
            }
        });
        Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = time.GetContext();
                if (context.Request.Url.AbsolutePath == "/time")
                {
                    byte[] body = Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyyMMdd"));
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        });
    }

    static void Run(ThreadStart start)
    {
        new Thread(start) { IsBackground = true }.Start();
    }

    static void Serve(TcpClient client)
    {
        Player player = new Player { writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
        StreamReader reader = new StreamReader(client.GetStream());
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JObject message = JObject.Parse(line);
                string cmd = (string)message["cmd"];
                lock (gate)
                {
                    player.id = (string)message["userID"] ?? player.id;
                    player.name = (string)message["name"] ?? player.name;
                    if (cmd == "match")
                    {
                        Match(player, message["mode"] + "");
                    }
                    else if (cmd == "leave")
                    {
                        Leave(player);
                    }
                    else if (player.room != null && (cmd == "rpc" || cmd == "element" || cmd == "destroy"))
                    {
                        string target = (string)message["target"];
                        bool all = target == "0" || target == "All";
                        foreach (Player other in player.room.players)
                        {
                            if (all || other != player)
                            {
                                Send(other, line);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        lock (gate)
        {
            Leave(player);
        }
        client.Close();
    }

    static void Match(Player player, string mode)
    {
        Leave(player);
        Player first;
        if (!waiting.TryGetValue(mode, out first))
        {
            waiting[mode] = player;
            return;
        }
        waiting.Remove(mode);
        Room room = new Room { id = "room" + ++roomCount };
        room.players.Add(first);
        room.players.Add(player);
        Console.WriteLine(room.id + " made, mode " + mode + ": " + first.name + ", " + player.name);
        JObject names = new JObject();
        foreach (Player member in room.players)
        {
            member.room = room;
            names[member.id ?? ""] = member.name;
        }
        foreach (Player member in room.players)
        {
            Send(member, new JObject { ["cmd"] = "matched", ["room"] = room.id, ["master"] = member == first, ["players"] = names }.ToString(Formatting.None));
        }
    }

    static void Leave(Player player)
    {
        foreach (string mode in waiting.Where(w => w.Value == player).Select(w => w.Key).ToList())
        {
            waiting.Remove(mode);
        }
        if (player.room == null)
        {
            return;
        }
        player.room.players.Remove(player);
        foreach (Player other in player.room.players)
        {
            Send(other, new JObject { ["cmd"] = "left", ["userID"] = player.id }.ToString(Formatting.None));
        }
        player.room = null;
    }

    static void Send(Player player, string line)
    {
        try
        {
            player.writer.WriteLine(line);
        }
        catch (Exception)
        {
        }
    }
}
