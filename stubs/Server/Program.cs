// Stand-in for the game's server, run as a program: reads its settings from the environment,
// listens on 127.0.0.1 and runs until it is killed.
//   SERVER_PORT  port to listen on (default 8080)
//   SERVER_KEYS  comma-separated decryption keys (default "YOUR_CRYPT_KEY,CRYPT_KEY_PLACEHOLDER")
//   SERVER_NEWS  off_present answer file (default news.json beside the exe)
//   SERVER_DB    users/play states file (default none: memory only)
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string portText = Environment.GetEnvironmentVariable("SERVER_PORT");
        int port = string.IsNullOrEmpty(portText) ? 8080 : int.Parse(portText);

        string keysText = Environment.GetEnvironmentVariable("SERVER_KEYS");
        if (string.IsNullOrEmpty(keysText))
        {
            keysText = "YOUR_CRYPT_KEY,CRYPT_KEY_PLACEHOLDER";
        }
        string[] keys = keysText.Split(',');

        string newsFile = Environment.GetEnvironmentVariable("SERVER_NEWS");
        if (string.IsNullOrEmpty(newsFile))
        {
            newsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "news.json");
        }

        string dbFile = Environment.GetEnvironmentVariable("SERVER_DB");

        var server = new GameServer(port, keys, newsFile, dbFile);
        server.Start();
        Console.WriteLine("Server listening on http://127.0.0.1:" + server.Port);

        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        return 0;
    }
}
