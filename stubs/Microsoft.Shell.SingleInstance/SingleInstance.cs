// Stands in for Microsoft.Shell.SingleInstance<TApplication> / ISingleInstanceApp, the WPF sample
// code OneFix's App.Main uses. The sample forwarded the second start's arguments over .NET
// Remoting IPC, which .NET no longer has; this one keeps its members and behaviour with a named
// mutex (first instance) and a named pipe (arguments of a later start handed to the first one).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
    /// <summary>
    /// Implemented by the application that must run as one instance only.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Makes the application a single instance: the first start owns a named mutex and listens on a
    /// named pipe; a later start sends its command line there and gets false.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string Delimiter = ":";
        private const string ChannelNameSuffix = "SingeInstanceIPCChannel";

        private static Mutex singleInstanceMutex;
        private static CancellationTokenSource listenerCancellation;
        private static IList<string> commandLineArgs;

        public static IList<string> CommandLineArgs => commandLineArgs;

        /// <summary>
        /// True when this process is the first instance for uniqueName (per user); otherwise the
        /// arguments are handed to the first instance and false is returned.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            commandLineArgs = Environment.GetCommandLineArgs();

            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = string.Concat(applicationIdentifier, Delimiter, ChannelNameSuffix);

            singleInstanceMutex = new Mutex(true, applicationIdentifier, out bool firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(channelName);
            }
            else
            {
                SignalFirstInstance(channelName, commandLineArgs);
            }
            return firstInstance;
        }

        /// <summary>
        /// Releases the mutex and stops listening.
        /// </summary>
        public static void Cleanup()
        {
            listenerCancellation?.Cancel();
            listenerCancellation = null;

            if (singleInstanceMutex != null)
            {
                try
                {
                    singleInstanceMutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void CreateRemoteService(string channelName)
        {
            listenerCancellation = new CancellationTokenSource();
            CancellationToken token = listenerCancellation.Token;

            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        using (var server = new NamedPipeServerStream(channelName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                        {
                            await server.WaitForConnectionAsync(token).ConfigureAwait(false);
                            var args = new List<string>();
                            using (var reader = new StreamReader(server))
                            {
                                string line;
                                while ((line = await reader.ReadLineAsync().ConfigureAwait(false)) != null)
                                    args.Add(line);
                            }
                            ActivateFirstInstance(args);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                    catch (IOException)
                    {
                    }
                }
            }, token);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", channelName, PipeDirection.Out))
                {
                    client.Connect(3000);
                    using (var writer = new StreamWriter(client))
                    {
                        foreach (string arg in args)
                            writer.WriteLine(arg);
                    }
                }
            }
            catch (TimeoutException)
            {
            }
            catch (IOException)
            {
            }
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            // The application may not have started yet, or may be shutting down.
            if (Application.Current == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (Application.Current is TApplication app)
                    app.SignalExternalCommandLineArgs(args);
            }));
        }
    }
}
