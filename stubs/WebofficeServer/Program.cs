// Stand-in for the website's server: starts SiteServer as a process.
// Usage: mono WebofficeServer.exe PORT USER:PASSWORD [USER:PASSWORD...]
using System;
using System.Collections.Generic;
using System.Threading;

namespace WebofficeServer
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port;
			if (args.Length < 2 || !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: WebofficeServer.exe PORT USER:PASSWORD [USER:PASSWORD...]");
				return 1;
			}
			Dictionary<string, string> users = new Dictionary<string, string>();
			for (int i = 1; i < args.Length; i++) {
				int colon = args[i].IndexOf(':');
				users[args[i].Substring(0, colon)] = args[i].Substring(colon + 1);
			}
			SiteServer server = new SiteServer(port, users);
			server.Start();
			Console.WriteLine("Site at http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
