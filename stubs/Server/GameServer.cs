// Stand-in for the game's server (its one Operation endpoint),
// which cannot be had: a small HTTP/1.1 server on a loopback port that the game reaches as its
// http_proxy. It decrypts each request's data with SSTCryptographer and answers signup,
// leaderboard and off_present; every other request gets 200 with an empty page, as the internet
// would. Users and their play states live in memory and, when a db file is given, in that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DalnetoBase.Web.Encryption;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class GameServer
{
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// One posted table: its solve flags and when they were saved (the game's PlayState).
    /// </summary>
    private class TableState
    {
        public int tableId;
        public bool[] state;
        public DateTime date;
    }

    private class User
    {
        public int id;
        public string name;
        public List<TableState> tables = new List<TableState>();
    }

    private class Database
    {
        public List<User> users = new List<User>();
    }

    private class Row
    {
        public int rank;
        public string name;
        public int score;
    }

    private class Board
    {
        public Row[] topusers;
        public Row[] userposition;
    }

    private class LeaderboardPack
    {
        public Board leaderboard;
        public Board mleaderboard;
        public Board wleaderboard;
    }

    private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
    {
        Converters = { new IsoDateTimeConverter { DateTimeFormat = DateFormat } },
        DateParseHandling = DateParseHandling.None,
    };

    private readonly int port;
    private readonly string[] keys;
    private readonly string newsFile;
    private readonly string dbFile;
    private readonly object dbLock = new object();
    private Database db;
    private TcpListener listener;
    private Thread acceptThread;

    /// <summary>
    /// port 0 takes a free port (read Port after Start). keys are tried in order on each request.
    /// newsFile holds the off_present answer. dbFile null or empty keeps users in memory only.
    /// </summary>
    public GameServer(int port, string[] keys, string newsFile, string dbFile)
    {
        this.port = port;
        this.keys = keys;
        this.newsFile = newsFile;
        this.dbFile = dbFile;
    }

    /// <summary>
    /// The port listened on, known once Start has run.
    /// </summary>
    public int Port { get; private set; }

    /// <summary>
    /// Loads the db file (if given and present) and starts listening on 127.0.0.1.
    /// </summary>
    public void Start()
    {
        db = LoadDatabase();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var acceptingListener = listener;
        acceptThread = new Thread(() => AcceptLoop(acceptingListener));
        acceptThread.IsBackground = true;
        acceptThread.Start();
    }

    /// <summary>
    /// Closes the listening port; later connections are refused.
    /// </summary>
    public void Stop()
    {
        if (listener == null)
        {
            return;
        }
        listener.Stop();
        acceptThread.Join(2000);
        listener = null;
        acceptThread = null;
    }

    private void AcceptLoop(TcpListener source)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = source.AcceptTcpClient();
            }
            catch (Exception)
            {
                // The listener was stopped.
                return;
            }
            var connection = new Thread(() => Serve(client));
            connection.IsBackground = true;
            connection.Start();
        }
    }

    #region HTTP

    private void Serve(TcpClient client)
    {
        try
        {
            using (client)
            using (var stream = client.GetStream())
            {
                stream.ReadTimeout = 10000;
                string method, target;
                byte[] body;
                if (!ReadRequest(stream, out method, out target, out body))
                {
                    return;
                }

                int status;
                string answer = Answer(method, target, body, out status);
                WriteResponse(stream, status, answer);
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("server: " + e.Message);
        }
    }

    /// <summary>
    /// Reads the request line, the headers and a Content-Length body.
    /// </summary>
    private static bool ReadRequest(Stream stream, out string method, out string target, out byte[] body)
    {
        method = null;
        target = null;
        body = null;

        // The head ends at the first empty line.
        var head = new StringBuilder();
        while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
        {
            int b = stream.ReadByte();
            if (b < 0)
            {
                return false;
            }
            head.Append((char)b);
        }

        string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] requestLine = lines[0].Split(' ');
        if (requestLine.Length < 2)
        {
            return false;
        }
        method = requestLine[0];
        target = requestLine[1];

        int contentLength = 0;
        for (int i = 1; i < lines.Length; i++)
        {
            int colon = lines[i].IndexOf(':');
            if (colon > 0 && lines[i].Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                contentLength = int.Parse(lines[i].Substring(colon + 1).Trim(), CultureInfo.InvariantCulture);
            }
        }

        body = new byte[contentLength];
        int read = 0;
        while (read < contentLength)
        {
            int n = stream.Read(body, read, contentLength - read);
            if (n <= 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }

    private static void WriteResponse(Stream stream, int status, string answer)
    {
        byte[] content = Encoding.UTF8.GetBytes(answer);
        string reason = status == 200 ? "OK" : "Bad Request";
        string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
            + "Content-Type: " + (content.Length > 0 ? "application/json; charset=utf-8" : "text/html") + "\r\n"
            + "Content-Length: " + content.Length + "\r\n"
            + "Connection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        stream.Write(content, 0, content.Length);
        stream.Flush();
    }

    #endregion

    #region Operation

    /// <summary>
    /// The data is the query's data= value, or a POST body after its first "=". A request with no
    /// data is any other page (200, empty); data that no key decrypts, or an unknown method, is 400.
    /// </summary>
    private string Answer(string method, string target, byte[] body, out int status)
    {
        status = 200;
        string data = null;

        int query = target.IndexOf('?');
        if (query >= 0)
        {
            foreach (var part in target.Substring(query + 1).Split('&'))
            {
                if (part.StartsWith("data=", StringComparison.Ordinal))
                {
                    data = part.Substring("data=".Length);
                }
            }
        }
        if (data == null && method == "POST" && body.Length > 0)
        {
            string text = Encoding.UTF8.GetString(body);
            int equals = text.IndexOf('=');
            if (equals >= 0)
            {
                data = text.Substring(equals + 1);
            }
        }
        if (data == null)
        {
            return string.Empty;
        }

        // Only %XX escapes are undone ('+' stays '+'); the game sends the base64 text raw.
        string plain = DecryptWithAnyKey(Uri.UnescapeDataString(data));
        if (plain == null)
        {
            status = 400;
            return string.Empty;
        }

        var parameters = ParseParameters(plain);
        string operation;
        parameters.TryGetValue("method", out operation);
        switch (operation)
        {
            case "signup":
                return SignUp(Parameter(parameters, "username"));
            case "leaderboard":
                return Leaderboard(Parameter(parameters, "userid"), Parameter(parameters, "count"),
                    Parameter(parameters, "array"));
            case "off_present":
                return File.Exists(newsFile) ? File.ReadAllText(newsFile, Encoding.UTF8) : string.Empty;
            default:
                status = 400;
                return string.Empty;
        }
    }

    private string DecryptWithAnyKey(string data)
    {
        foreach (var key in keys)
        {
            try
            {
                string plain = SSTCryptographer.Decrypt(data, key);
                if (plain.StartsWith("method=", StringComparison.Ordinal))
                {
                    return plain;
                }
            }
            catch (Exception)
            {
                // Not this key.
            }
        }
        return null;
    }

    /// <summary>
    /// name=value pairs joined by '&amp;', values as sent (the game does not escape them).
    /// </summary>
    private static Dictionary<string, string> ParseParameters(string text)
    {
        var parameters = new Dictionary<string, string>();
        foreach (var part in text.Split('&'))
        {
            int equals = part.IndexOf('=');
            if (equals > 0)
            {
                parameters[part.Substring(0, equals)] = part.Substring(equals + 1);
            }
        }
        return parameters;
    }

    private static string Parameter(Dictionary<string, string> parameters, string name)
    {
        string value;
        return parameters.TryGetValue(name, out value) ? value : string.Empty;
    }

    /// <summary>
    /// A new name gets the next user id (from 1); a taken name gets 0.
    /// </summary>
    private string SignUp(string userName)
    {
        int userId = 0;
        lock (dbLock)
        {
            if (!db.users.Any(u => u.name == userName))
            {
                userId = db.users.Count == 0 ? 1 : db.users.Max(u => u.id) + 1;
                db.users.Add(new User { id = userId, name = userName });
                SaveDatabase();
            }
        }
        return "{\"userId\": " + userId + "}";
    }

    /// <summary>
    /// Merges the posted play states into the user's tables (per table the newer date wins), then
    /// ranks every user by solved questions, all time, in the last 30 days and in the last 7 days.
    /// An unknown user id stores nothing and gets no row of its own.
    /// </summary>
    private string Leaderboard(string userIdText, string countText, string array)
    {
        int userId;
        int.TryParse(userIdText, NumberStyles.Integer, CultureInfo.InvariantCulture, out userId);
        int count;
        if (!int.TryParse(countText, NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
        {
            count = 10;
        }
        var posted = string.IsNullOrEmpty(array)
            ? new List<TableState>()
            : JsonConvert.DeserializeObject<List<TableState>>(array, jsonSettings) ?? new List<TableState>();

        lock (dbLock)
        {
            var user = db.users.FirstOrDefault(u => u.id == userId);
            if (user != null && posted.Count > 0)
            {
                foreach (var table in posted)
                {
                    var stored = user.tables.FirstOrDefault(t => t.tableId == table.tableId);
                    if (stored == null)
                    {
                        user.tables.Add(table);
                    }
                    else if (table.date > stored.date)
                    {
                        stored.state = table.state;
                        stored.date = table.date;
                    }
                }
                SaveDatabase();
            }

            DateTime now = DateTime.Now;
            var pack = new LeaderboardPack
            {
                leaderboard = MakeBoard(userId, count, DateTime.MinValue),
                mleaderboard = MakeBoard(userId, count, now.AddDays(-30)),
                wleaderboard = MakeBoard(userId, count, now.AddDays(-7)),
            };
            return JsonConvert.SerializeObject(pack);
        }
    }

    private Board MakeBoard(int userId, int count, DateTime since)
    {
        var rows = db.users
            .Select(u => new
            {
                user = u,
                score = u.tables.Where(t => t.date >= since && t.state != null).Sum(t => t.state.Count(solved => solved)),
            })
            .OrderByDescending(r => r.score)
            .ThenBy(r => r.user.id)
            .Select((r, index) => new { r.user.id, row = new Row { rank = index + 1, name = r.user.name, score = r.score } })
            .ToList();

        return new Board
        {
            topusers = rows.Take(count).Select(r => r.row).ToArray(),
            userposition = rows.Skip(count).Where(r => r.id == userId).Select(r => r.row).ToArray(),
        };
    }

    #endregion

    #region Database

    private Database LoadDatabase()
    {
        if (!string.IsNullOrEmpty(dbFile) && File.Exists(dbFile))
        {
            var loaded = JsonConvert.DeserializeObject<Database>(File.ReadAllText(dbFile, Encoding.UTF8), jsonSettings);
            if (loaded != null && loaded.users != null)
            {
                return loaded;
            }
        }
        return new Database();
    }

    /// <summary>
    /// Called under dbLock after every change.
    /// </summary>
    private void SaveDatabase()
    {
        if (string.IsNullOrEmpty(dbFile))
        {
            return;
        }
        string temp = dbFile + ".tmp";
        File.WriteAllText(temp, JsonConvert.SerializeObject(db, Formatting.Indented, jsonSettings), new UTF8Encoding(false));
        if (File.Exists(dbFile))
        {
            File.Delete(dbFile);
        }
        File.Move(temp, dbFile);
    }

    #endregion
}
