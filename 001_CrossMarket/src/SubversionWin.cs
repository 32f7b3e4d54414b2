/*
 * Implements RCS_Impl on Windows by launching a separate helper executable instead of svn. The
 * helper is taken from SVNCommandLine/ under the working directory, falling back to SVN_tmp/ when
 * it is not there. Each run prints an integer status on its first line and then a message, which
 * is logged unless the status is -1. Callers treat a status of 0 or more as success, and
 * CurrentRevision returns it as the revision. The Tools region checks the helper out through RCS
 * and copies it with its DLL into a build folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Diagnostics;
using System.Globalization;

public class SubversionWin : RCS_Impl
{
    private const string CommandLineSvn_repository = "https://203.0.113.10/svn/project/trunk/Tools/SVNCommandLine/SVNCommandLine/bin/Release";
    private const string SVN_EXEC_NAME = "SVNCommandLine.exe";
    private const string SVN_DLL_NAME = "SharpSvn.dll";

    /// <summary>
    /// Fixed at type initialisation from the working directory, for example C:\Proj/SVN_tmp/, with
    /// the mixed separators Windows accepts.
    /// </summary>
    public static readonly string SVN_TEMP_dir = Environment.CurrentDirectory + "/SVN_tmp/";
    private static readonly string SVN_TOOL_DIR = Directory.GetCurrentDirectory() + "/" + "SVNCommandLine/";
    private static readonly string SVN_TOOL = SVN_TOOL_DIR + SVN_EXEC_NAME;
	public SubversionWin()
	{
	}
	
	public bool Checkout(string url, string path)
	{
		// Arguments are joined with spaces and each is quoted, so a path containing spaces stays
		// a single argument.
		return ExecuteSvnCommand("checkout " + Quote(url) + " " + Quote(path), false) >= 0;
	}

	public bool Update(string path)
	{
		return ExecuteSvnCommand("update " + Quote(path), false) >= 0;
    }

	public bool Commit(string path, string comment)
	{
        string wholeComment = Quote(path);
        if (comment.Length > 0)
        {
            // The comment is quoted like the path. EscapeQuotes keeps a comment with quotes or trailing
            // backslashes as a single argument.
            wholeComment = wholeComment + " \"" + EscapeQuotes(comment) + "\"";
        }
        return ExecuteSvnCommand("commit " + wholeComment, false) >= 0;
	}

    /// <summary>
    /// When steal is set, the bare word steal follows the quoted path as a further argument to the
    /// helper.
    /// </summary>
    public bool Lock(string path, bool steal)
	{
        string data = Quote(path);
        if (steal)
        {
            data += " steal";
        }
        return ExecuteSvnCommand("lock " + data, false) >= 0;
	}
    		
	public bool Unlock(string path)
	{
        return ExecuteSvnCommand("unlock " + Quote(path), false) >= 0;
	}
	
	public bool Add(string path)
	{
        return ExecuteSvnCommand("add " + Quote(path), false) >= 0;
	}
	
	public bool Delete(string path)
	{
        return ExecuteSvnCommand("delete " + Quote(path), false) >= 0;
	}

	public bool Move(string source, string destination)
	{
        return ExecuteSvnCommand("move " + Quote(source) + " " + Quote(destination), false) >= 0;
	}

	public bool Revert(string path)
	{
        return ExecuteSvnCommand("revert " + Quote(path), false) >= 0;
  	}
	
	/// <summary>
	/// Uses the same helper lookup and status line as ExecuteSvnCommand. The remaining output is
	/// split into one entry per non-empty line, and RemoveEmptyEntries keeps \r\n pairs from
	/// producing blank entries. int.Parse throws if the first line is not an integer.
	/// </summary>
	public List<string> GetLockedFiles(string url)
	{
        Process p = new Process();
        string toolPath = SVN_TOOL;
        if (!File.Exists(toolPath))
        {
            toolPath = SVN_TEMP_dir + SVN_EXEC_NAME;
        }
        p.StartInfo.Arguments = "GetLockedFiles " + url;
        p.StartInfo.FileName = toolPath;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        p.Start();

        int err = int.Parse(p.StandardOutput.ReadLine(), CultureInfo.InvariantCulture);

        // The rest of the output is read before waiting for the exit. When the result is -1, that text is not
        // logged.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        if (err != -1)
        {
            UnityEngine.Debug.Log(output);
        }

        // Any negative status yields an empty list, but only -1 also suppresses the log.
        if (err < 0)
        {
            return new List<string>();
        }
        return new List<string>(output.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
	}
	
	/// <summary>
	/// Passes the helper status straight through, so a negative value means failure and anything
	/// else is the revision.
	/// </summary>
	public int CurrentRevision(string path)
	{
        return ExecuteSvnCommand("currentrevision " + Quote(path), false);
	}

	#region Tools
    /// <summary>
    /// Checks the helper's release folder out into SVN_TOOL_DIR and returns whether the checkout
    /// succeeded.
    /// </summary>
    public static bool UpdateTool()
    {
        return RCS.Checkout(CommandLineSvn_repository, SVN_TOOL_DIR); 
    }

    /// <summary>
    /// buildDir is appended to the working directory with no separator, so it must start with one;
    /// for example, /Build gives &lt;cwd&gt;/Build/SVNCommandLine. Both files must exist in
    /// SVN_TOOL_DIR or File.Copy throws, and existing copies are overwritten.
    /// </summary>
    public static void CopySvnTool(string buildDir)
    {
        string toolDir = Environment.CurrentDirectory + buildDir + "/SVNCommandLine";
        if (!Directory.Exists(toolDir))
        {
            Directory.CreateDirectory(toolDir);
        }
        File.Copy(SVN_TOOL_DIR + SVN_EXEC_NAME, toolDir + "/" + SVN_EXEC_NAME, true);
        File.Copy(SVN_TOOL_DIR + SVN_DLL_NAME, toolDir + "/" + SVN_DLL_NAME, true);
    }

    /// <summary>
    /// Follows Windows argument parsing rules. Backslashes before a quote are doubled and the quote
    /// is escaped, so a\"b becomes a\\\"b. Trailing backslashes are doubled, so dir\ becomes dir\\
    /// and the closing quote added by Quote is not escaped.
    /// </summary>
    private static string EscapeQuotes(string value)
    {
        string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
        return Regex.Replace(escaped, "(\\\\+)$", "$1$1");
    }

    private static string Quote(string value)
    {
        return "\"" + EscapeQuotes(value) + "\"";
    }

    /// <summary>
    /// With autoUpdate set, the SVN_tmp copy is used even if the main tool exists, though every
    /// call in this class passes false. All output is read before WaitForExit, so a full pipe
    /// cannot stall the helper.
    /// </summary>
    private static int ExecuteSvnCommand(string arg, bool autoUpdate)
    {
        string errorMessage = string.Empty;

        string toolPath = SVN_TOOL;
        if (!File.Exists(toolPath) || autoUpdate)
        {
            toolPath = SVN_TEMP_dir + SVN_EXEC_NAME;
        }

        Process p = new Process();
        p.StartInfo.Arguments = arg;
        p.StartInfo.FileName = toolPath;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        p.Start();

        int err = int.Parse(p.StandardOutput.ReadLine(), CultureInfo.InvariantCulture);

        errorMessage = p.StandardOutput.ReadToEnd();

        p.WaitForExit();
        if (err != -1)
        {
            UnityEngine.Debug.Log(errorMessage);
        }

        return err;
    }	
	#endregion
}
