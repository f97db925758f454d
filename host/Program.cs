// The host: dotnet run --project host -- [SERVER] [COMMANDS_FILE]. SERVER is the game server's
// address (default http://127.0.0.1:5000/); commands come from the file or standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var runner = new CommandRunner(args.Length > 0 ? args[0] : APIRequest.BaseUrl, Application.persistentDataPath, Console.Out);
        var input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            runner.Run(line);
        }
    }
}
