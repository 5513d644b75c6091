// The start of the program: sets the folders, opens the first scene of the table and runs the frame
// loop, carrying out the commands typed on stdin or read from a script file.
//   dotnet run --project host -- [--scene <name>] [--script <file>] [--persistent <dir>] [--temp <dir>] [--fast]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "Startup", script = null;
            var runner = new Runner();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[++i]; break;
                    case "--script": script = args[++i]; break;
                    case "--persistent": EngineHost.PersistentDataPath = args[++i]; break;
                    case "--temp": EngineHost.TemporaryCachePath = args[++i]; break;
                    case "--fast": runner.RealTime = false; break;
                    default:
                        Console.Error.WriteLine("usage: host [--scene <name>] [--script <file>] [--persistent <dir>] [--temp <dir>] [--fast]");
                        return 2;
                }
            }
            if (!Scenes.Table.ContainsKey(scene))
            {
                Console.Error.WriteLine("no scene '" + scene + "'; scenes: " + string.Join(", ", Scenes.Table.Keys));
                return 2;
            }
            runner.Start(scene);
            if (script != null)
            {
                foreach (var line in File.ReadAllLines(script))
                {
                    Console.WriteLine("> " + line);
                    if (!runner.Execute(line)) break;
                }
                EngineHost.Quit();
                return 0;
            }
            // Interactive: commands typed on stdin are carried out between frames.
            var queue = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) queue.Add(line);
                queue.Add("quit");
            }) { IsBackground = true }.Start();
            while (!EngineHost.QuitRequested)
            {
                string line;
                if (queue.TryTake(out line))
                {
                    if (!runner.Execute(line)) break;
                }
                else runner.Frame();
            }
            EngineHost.Quit();
            return 0;
        }
    }
}
