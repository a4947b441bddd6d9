/*
 * Queues SQLite trace messages and appends them to an sql.log file in the app's data directory.
 * One background consumer does the writing, so a call to Receive only enqueues and does no file
 * IO. The private constructor starts that consumer on the platform's lowest-priority scheduler.
 * Instance creates the single shared listener on first use.
 */
using solbeRel.DependencyServices;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace zenteNix.Helpers
{
    public class SQLTraceListener : SQLite.Net.ITraceListener
    {
        BlockingCollection<string> _Logs;


        private SQLTraceListener()
        {
            _Logs = new BlockingCollection<string>();
            CancellationTokenSource cancellation = new CancellationTokenSource();
            CancellationToken token = cancellation.Token;
            Task.Factory.StartNew(() =>
            {
                // Blocks until a message arrives. Each line is stamped with the local time and has
                // its newlines removed so it stays on one row. A failed write is swallowed, so the
                // loop goes on with the next message.
                foreach (var message in _Logs.GetConsumingEnumerable())
                {
                    try
                    {
                        var _folder = PlatformServices.Get<IDS_FileIO>().GetDataDirectory();
                        lock (_WritingdataToken)
                        {
                            PlatformServices.Get<IDS_FileIO>().AppendText(_folder + "sql.log", DateTime.Now.ToString() + "\t" + message.Replace("\n", "") + Environment.NewLine);
                        }

                    }
                    catch (Exception) { }
                }
            }, token, TaskCreationOptions.None, PlatformServices.Get<IDS_Tools>().GetPriorityScheduler(ThreadPriority.Lowest));
        }

        object _WritingdataToken = new object();

        public void Receive(string message)
        {
            _Logs.Add(message);
        }

        static SQLTraceListener _Instance;

        public static SQLTraceListener Instance
        {
            get
            {
                if (_Instance == null) { _Instance = new SQLTraceListener(); }
                return _Instance;
            }
        }
    }
}
