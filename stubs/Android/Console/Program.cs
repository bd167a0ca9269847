// The phone console's entry point: plays the phone for the LanvoTo app on standard input and output.
using System;

namespace PhoneConsole {
	public static class Program {
		public static int Main(string[] args) {
			return Android.Host.PhoneConsole.Run(args, Console.In, Console.Out);
		}
	}
}
