namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using De.Lantavo.Common;

    /// <summary>
    /// The stand-in service. Each area adds its operations, state and commands in its own partial file
    /// LantavoServerStubService.*.cs; commands are the methods marked with <see cref="LantavoServerStubCommandAttribute"/>.
    /// The clients in <see cref="Clients"/> are called back as usual (see <see cref="LantavoServerStubCallbackProxy"/>).
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public partial class LantavoServerStubService : ILantavoServerStubContract
    {
        private readonly TextWriter _output;

        public LantavoServerStubService(string dataFolder, TextWriter output)
        {
            this.DataFolder = dataFolder;
            this._output = output ?? TextWriter.Null;
        }

        /// <summary>Gets the data folder.</summary>
        public string DataFolder { get; }

        /// <summary>Gets the callback channels of the logged-on clients, by client id.</summary>
        public ConcurrentDictionary<Guid, ILantavoServiceCallback> Clients { get; } = new ConcurrentDictionary<Guid, ILantavoServiceCallback>();

        public void ReceiveReply(Message reply)
        {
            LantavoServerStubCallbackProxy.CompleteReply(reply);
        }

        /// <summary>
        /// Prints a line to the output.
        /// </summary>
        public void Log(string format, params object[] args)
        {
            this._output.WriteLine(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Calls every logged-on client back and returns one line per client with its answer (or its failure).
        /// </summary>
        /// <param name="call">The callback.</param>
        /// <returns>The lines.</returns>
        public string CallClients<T>(Func<ILantavoServiceCallback, T> call)
        {
            var lines = new List<string>();
            foreach (var client in this.Clients.ToArray())
            {
                try
                {
                    var answer = call(client.Value);
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "client {0}: {1}", client.Key, answer == null ? "null" : (object)answer));
                }
                catch (Exception ex)
                {
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "client {0} failed: {1}", client.Key, ex.Message));
                }
            }

            return lines.Count == 0 ? "no client logged on" : string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Calls every logged-on client back with a call without answer.
        /// </summary>
        public string CallClients(Action<ILantavoServiceCallback> call)
        {
            return this.CallClients(callback =>
            {
                call(callback);
                return "done";
            });
        }

        /// <summary>
        /// Runs a command line: the first word names the command, the rest are its arguments.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>The text to print.</returns>
        public string ExecuteCommand(string line)
        {
            var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }

            if (!GetCommands().TryGetValue(words[0], out var command))
            {
                return "unknown command " + words[0] + "; type help";
            }

            try
            {
                return (string)command.Method.Invoke(this, new object[] { words.Skip(1).ToArray() });
            }
            catch (TargetInvocationException ex)
            {
                return words[0] + " failed: " + ex.InnerException?.Message + Environment.NewLine + "usage: " + words[0] + " " + command.Attribute.Usage;
            }
        }

        [LantavoServerStubCommand("help", "lists the commands")]
        public string Help(string[] args)
        {
            return string.Join(Environment.NewLine, GetCommands().OrderBy(x => x.Key).Select(x => x.Key + " " + x.Value.Attribute.Usage)) + Environment.NewLine + "quit ends";
        }

        private static Dictionary<string, (MethodInfo Method, LantavoServerStubCommandAttribute Attribute)> GetCommands()
        {
            return typeof(LantavoServerStubService).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(m => (Method: m, Attribute: m.GetCustomAttribute<LantavoServerStubCommandAttribute>()))
                .Where(x => x.Attribute != null)
                .ToDictionary(x => x.Attribute.Name, x => x);
        }
    }
}
