// The example host's entry: `Example` plays the game from commands on standard input, one a line
// (wait SECONDS, click PATH, type PATH TEXT, key escape, focus, screen, quit);
// `Example author` runs the table-authoring example.
using System;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        Console.InputEncoding = new UTF8Encoding(false);
        if (args.Length > 0 && args[0] == "author")
        {
            Authoring.Run();
            return 0;
        }

        var host = new Host(Console.Out);
        host.Start();
        string line;
        while (!host.Ended && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            host.Run(line);
        }
        PlayerPrefs.Save();
        return 0;
    }
}
