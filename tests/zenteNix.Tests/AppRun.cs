using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zenteNix.Tests
{
    /// <summary>
    /// One run of the app: the start program (stubs/Device) in its own process, as a person runs it, commands on its input.
    /// </summary>
    public class AppRun : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "zenteNix.Tests", Guid.NewGuid().ToString("N"));
        public string Screen { get; private set; }
        Process _Process;
        readonly BlockingCollection<string> _Lines = new BlockingCollection<string>();

        /// <summary>A run on the given data folder (e.g. that of an earlier run), or on a fresh one.</summary>
        public AppRun(string data = null)
        {
            Data = data ?? Data;
        }

        public AppRun Start(IDictionary<string, string> extras = null)
        {
            string _Extras = string.Concat((extras ?? new Dictionary<string, string>()).Select(e => $" --extra {e.Key}={e.Value}"));
            _Process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Device.dll")}\" --data \"{Data}\"{_Extras}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            _Process.OutputDataReceived += (s, e) => { if (e.Data == null) _Lines.CompleteAdding(); else _Lines.Add(e.Data); };
            _Process.ErrorDataReceived += (s, e) => { };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
            // One "screen" is always asked ahead: its echo closes the output of the command before it.
            _Process.StandardInput.WriteLine("screen");
            Screen = ReadUntil("screen");
            return this;
        }

        string ReadUntil(string command)
        {
            var _Text = new List<string>();
            while (_Lines.TryTake(out string _Line, TimeSpan.FromMinutes(3)))
            {
                if (_Line == "> " + command)
                    return string.Join("\n", _Text);
                _Text.Add(_Line);
            }
            return string.Join("\n", _Text) + (_Lines.IsCompleted ? "\n(the app has ended)" : "\n(no answer)");
        }

        public string Do(string command)
        {
            if (!_Lines.IsCompleted)
            {
                _Process.StandardInput.WriteLine(command);
                ReadUntil(command);
                _Process.StandardInput.WriteLine("screen");
                Screen = ReadUntil("screen");
            }
            Assert.DoesNotContain("error: ", Screen);
            return Screen;
        }

        /// <summary>A value read from the run's database.</summary>
        public T Db<T>(string sql, params object[] args)
        {
            var _Db = new SQLite.Net.SQLiteConnection(new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid(), Directory.GetFiles(Data, "imob_check.db3", SearchOption.AllDirectories)[0]);
            try
            {
                return _Db.ExecuteScalar<T>(sql, args);
            }
            finally
            {
                _Db.Close();
            }
        }

        public void Dispose()
        {
            if (_Process != null && !_Process.HasExited)
                _Process.Kill(true);
        }

        /// <summary>The number the screen gives to the first item whose text contains the given text.</summary>
        public int Number(string text)
        {
            foreach (Match m in Regex.Matches(Screen, @"\[(\d+)\] ([^\[\n]*)"))
                if (m.Groups[2].Value.Contains(text))
                    return int.Parse(m.Groups[1].Value);
            throw new Xunit.Sdk.XunitException("no item \"" + text + "\" on the screen:\n" + Screen);
        }

        /// <summary>The number of the first item at or after the line that reads the given label.</summary>
        public int Field(string label)
        {
            string[] _Lines = Screen.Split('\n');
            int _At = Array.FindIndex(_Lines, l => l.Trim() == label);
            for (int i = Math.Max(_At, 0); _At >= 0 && i < _Lines.Length; i++)
            {
                Match m = Regex.Match(_Lines[i], @"^\s*\[(\d+)\]");
                if (m.Success)
                    return int.Parse(m.Groups[1].Value);
            }
            throw new Xunit.Sdk.XunitException("no field \"" + label + "\" on the screen:\n" + Screen);
        }

        public string Tap(string text) => Do("tap " + Number(text));
        public string Type(string label, string value) => Do("type " + Field(label) + " " + value);

        /// <summary>First run: consent popup, terms accepted, setup filled in and validated against the given server.</summary>
        public AppRun Install(Server server, string login = "tech", string password = "secret")
        {
            Start();
            if (Screen.Contains("AskPrivacyPolicyConsent"))
                Tap("Yes");
            Tap("Validate");
            Do("choose Yes");
            Fill("TAB1", login, password, server.Url);
            Tap("Validate");
            Do("wait 60");
            return this;
        }

        /// <summary>Menu, Setup, Setup details: the settings page.</summary>
        public string OpenSettings()
        {
            Do("menu");
            Tap("Setup");
            return Tap("Setup details");
        }

        /// <summary>The setup page's four connection fields.</summary>
        public void Fill(string tablet, string login, string password, string url)
        {
            Type("Tablet Id", tablet);
            Type("Login", login);
            Type("Password", password);
            Type("Url", url);
        }
    }

    /// <summary>The web-service stand-in, started on a free loopback port with the shipped seed.</summary>
    public class Server : IDisposable
    {
        readonly Process _Process;
        public readonly string Data = Path.Combine(Path.GetTempPath(), "zenteNix.Tests", "server-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;

        public Server()
        {
            var _Listener = new TcpListener(IPAddress.Loopback, 0);
            _Listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Listener.Stop();
            string _Dir = AppContext.BaseDirectory;
            _Process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(_Dir, "SyncServer.dll")}\" --urls {Url} --seed \"{Path.Combine(_Dir, "seed", "seed.json")}\" --data \"{Data}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            _Process.OutputDataReceived += (s, e) => { };
            _Process.ErrorDataReceived += (s, e) => { };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
            using var _Client = new System.Net.Http.HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    _Client.GetAsync(Url + "/").Wait();
                    return;
                }
                catch (AggregateException)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
            throw new Xunit.Sdk.XunitException("the server stand-in did not start");
        }

        /// <summary>A change made on the server, as the company's system makes it (admin endpoints of the stand-in).</summary>
        public void Admin(System.Net.Http.HttpMethod method, string path, string json = null)
        {
            using var _Http = new System.Net.Http.HttpClient();
            _Http.SendAsync(new System.Net.Http.HttpRequestMessage(method, Url + "/admin/rows/" + path) { Content = json == null ? null : new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json") }).Result.EnsureSuccessStatusCode();
        }

        public void Dispose()
        {
            if (!_Process.HasExited)
                _Process.Kill(true);
        }
    }
}
