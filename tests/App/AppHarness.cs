// Runs the program from its start as the host does, against the server stand-in started in this
// process on a free port with a copy of its data folder (one server for the whole test run, as the
// app fixes its server address at first use), on fresh persistent and temporary folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;

namespace Tests.App
{
    public sealed class AppHarness : IDisposable
    {
        static readonly object s_lock = new object();
        static string s_data, s_streaming;
        static HttpListener s_server;
        static int s_port;

        public static string ServerData { get { StartServer(); return s_data; } }

        public readonly EngineScope Scope = new EngineScope();
        public readonly Runner Runner = new Runner { RealTime = false, Out = TextWriter.Null };
        public readonly List<string> Log = new List<string>();
        readonly Application.LogCallback m_onLog;

        public AppHarness()
        {
            StartServer();
            EngineHost.StreamingAssetsPath = s_streaming;
            EngineHost.EchoLog = false;
            m_onLog = (text, stack, type) => { lock (Log) Log.Add(text); };
            Application.logMessageReceived += m_onLog;
        }

        static void StartServer()
        {
            lock (s_lock)
            {
                if (s_server != null) return;
                string root = EngineHost.ProjectRoot, tmp = Path.Combine(Path.GetTempPath(), "apptests-server-" + Environment.ProcessId);
                foreach (var old in Directory.GetDirectories(Path.GetTempPath(), "apptests-server-*"))   // left by runs that ended (the test host exits before cleaning up)
                    if (int.TryParse(old.Substring(old.LastIndexOf('-') + 1), out int pid) ? !Alive(pid) : Directory.GetLastWriteTime(old) < DateTime.Now.AddHours(-1)) Delete(old);
                s_data = Path.Combine(tmp, "data");
                AppDomain.CurrentDomain.ProcessExit += (o, e) => Delete(SolroRel.Updater.BTUpdater.DEFAULT_TEMP_DIR);   // the updater's temp root is fixed at its first use
                Copy(Path.Combine(root, "stubs", "GameServer", "data"), s_data);
                File.Delete(Path.Combine(s_data, "users.json"));
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = s_port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                s_server = GameServer.Program.Start(port, s_data, 0);
                s_streaming = Path.Combine(tmp, "StreamingAssets");
                Copy(Path.Combine(root, "001_Assets", "StreamingAssets"), s_streaming);
                var config = Path.Combine(s_streaming, "client.config");
                File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1:\d+", "127.0.0.1:" + port));
            }
        }

        /// <summary>Stops the shared server stand-in until the returned object is disposed (then it listens again on the same port).</summary>
        public static IDisposable StopServer()
        {
            StartServer();
            lock (s_lock) s_server.Close();
            return new Undo(() => { lock (s_lock) s_server = GameServer.Program.Start(s_port, s_data, 0); });
        }

        /// <summary>Writes (or with null deletes) a file of the server's data copy until disposed, then puts the old one back.</summary>
        public static IDisposable EditServer(string path, byte[] content)
        {
            string full = Path.Combine(ServerData, path);
            byte[] old = File.Exists(full) ? File.ReadAllBytes(full) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            if (content != null) File.WriteAllBytes(full, content); else File.Delete(full);
            return new Undo(() => { if (old != null) File.WriteAllBytes(full, old); else File.Delete(full); });
        }

        public static IDisposable EditServer(string path, string text) { return EditServer(path, text == null ? null : System.Text.Encoding.UTF8.GetBytes(text)); }

        sealed class Undo : IDisposable
        {
            Action m_undo;
            public Undo(Action undo) { m_undo = undo; }
            public void Dispose() { var u = m_undo; m_undo = null; if (u != null) u(); }
        }

        static bool Alive(int pid)
        {
            try { using (System.Diagnostics.Process.GetProcessById(pid)) return true; } catch (ArgumentException) { return false; }
        }

        static void Delete(string dir)
        {
            try { Directory.Delete(dir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        public static void Copy(string from, string to)
        {
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to), true);
        }

        /// <summary>Opens the startup scene, as the host does.</summary>
        public AppHarness Start(string scene = "Startup")
        {
            Runner.Start(scene);
            return this;
        }

        /// <summary>Quits the program and starts it again on the same folders, as a user reopening the app.</summary>
        public AppHarness Restart()
        {
            EngineHost.Quit();
            EngineHost.Reset();
            lock (Log) Log.Clear();
            return Start();
        }

        /// <summary>Runs frames (a little real time each, for the network and worker threads) until the condition holds.</summary>
        public bool Until(Func<bool> condition, float seconds = 30)
        {
            return EngineScope.RunUntil(condition, seconds, 2);
        }

        public bool Logged(string text)
        {
            lock (Log) return Log.Any(l => l.Contains(text));
        }

        public string Do(string command)
        {
            var output = new StringWriter();
            Runner.Out = output;
            Runner.Execute(command);
            Runner.Out = TextWriter.Null;
            return output.ToString();
        }

        public GameObject Node(string path) { return Runner.Find(path); }

        public void Dispose()
        {
            Application.logMessageReceived -= m_onLog;
            EngineHost.Quit();
            Scope.Dispose();
        }
    }
}
