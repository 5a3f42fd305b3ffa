using System;

internal static class Program
{
	[STAThread]
	private static void Main(string[] args)
	{
		// Hands the raw arguments straight to CommandLine.Run; Main does no parsing or validation of its
		// own.
		CommandLine.Run(args);
	}
}
