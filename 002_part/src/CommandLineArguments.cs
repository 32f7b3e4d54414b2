/*
 * Returns the process arguments, or an empty array in place of null, and checks for a nonetwork
 * flag.
 */
using System.Linq;

public static class CommandLineArguments
{
	public static string[] GetCommandLineArgs()
	{
        string[] commandLines = System.Environment.GetCommandLineArgs();
        if (commandLines == null)
            commandLines = new string[0];
        return commandLines;
    }

    public static bool isNoNetwork()
    {
        string[] args = GetCommandLineArgs();
        // Matches only a whole argument equal to nonetwork, case-sensitively.
        return args.Contains<string>("nonetwork");
    }
}
