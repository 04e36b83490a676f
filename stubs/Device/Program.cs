// Stand-in for the phone, from a terminal: starts the app and reads the user's commands from standard input, printing the screen after each.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceRunner
{
	public static class Program
	{
		const string Usage =
			"usage: dotnet run --project stubs/Device [-- --data DIR] [--no-server] [--server-log] [--profile NAME]\n" +
			"  --data DIR     the app's data folder (default: a new folder under the temp folder)\n" +
			"  --no-server    do not start the backend stand-in\n" +
			"  --server-log   print one line per backend request (to standard error)\n" +
			"  --profile NAME start the app as a build whose settings.txt names profile NAME (not Production: the server picker first)\n";

		public static int Main(string[] args)
		{
			Console.OutputEncoding = new UTF8Encoding(false);
			Console.InputEncoding = new UTF8Encoding(false);
			// The phone is in Moscow time, the zone the app's own dates are in.
			Environment.SetEnvironmentVariable("TZ", "Europe/Moscow");
			TimeZoneInfo.ClearCachedData();
			string data = null;
			bool server = true;
			TextWriter serverLog = null;
			string profile = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data":
						if (i + 1 >= args.Length)
						{
							Console.Error.Write(Usage);
							return 2;
						}
						data = args[++i];
						break;
					case "--no-server":
						server = false;
						break;
					case "--server-log":
						serverLog = Console.Error;
						break;
					case "--profile":
						if (i + 1 >= args.Length)
						{
							Console.Error.Write(Usage);
							return 2;
						}
						profile = args[++i];
						break;
					case "-h":
					case "--help":
						Console.Write(Usage + "\ncommands (one a line on standard input):\n" + Device.Commands);
						return 0;
					default:
						Console.Error.Write("unknown option " + args[i] + "\n" + Usage);
						return 2;
				}
			}

			// Ctrl+C or a kill ends the phone's process at once (the in-process server would otherwise take the signal for itself).
			var signals = new[] { PosixSignal.SIGINT, PosixSignal.SIGTERM, PosixSignal.SIGQUIT }
				.Select(signal => PosixSignalRegistration.Create(signal, context => Environment.Exit(128 + (context.Signal == PosixSignal.SIGINT ? 2 : context.Signal == PosixSignal.SIGQUIT ? 3 : 15))))
				.ToArray();
			using (var device = Device.Launch(data, server, serverLog, throwOnCrash: false, profile: profile))
			{
				Console.WriteLine("Device: data folder " + device.DataDirectory + "; " + device.ServerNote);
				Console.WriteLine("Type 'help' for the commands.");
				Console.Write(device.Do("show"));
				bool echo = Console.IsInputRedirected;
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
						continue;
					if (echo)
						Console.WriteLine("> " + line);
					if (line == "quit")
						break;
					Console.Write(device.Do(line));
				}
			}
			// The phone ends the app's process: work the app left running (timers, threads) goes with it.
			GC.KeepAlive(signals);
			Environment.Exit(0);
			return 0;
		}
	}
}
