/*
 * Implements RCS_Impl on macOS by running the svn command-line client as a child process for each
 * operation. globalOptions starts with --non-interactive and picks up credentials from the
 * SVN_USER and SVN_PASS environment variables at construction, then is inserted into every
 * command. Each public method builds an argument string with quoted paths and calls a Run
 * overload. Most report success as exit code 0, while Lock, GetLockedFiles and CurrentRevision
 * also parse the captured output.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SubversionMac : RCS_Impl
{
	private const string SVN_Command = "/usr/bin/svn";
	private string globalOptions = "--non-interactive ";

	/// <summary>
	/// Each option ends with a space so later concatenation needs no separator. For example,
	/// SVN_USER=dev makes globalOptions "--non-interactive --username "dev" ".
	/// </summary>
	public SubversionMac()
	{
		System.Collections.IDictionary envVars = Environment.GetEnvironmentVariables();
		if (envVars.Contains("SVN_USER")) { globalOptions += String.Format("--username {0} ", Quote(Convert.ToString(envVars["SVN_USER"]))); }
		if (envVars.Contains("SVN_PASS")) { globalOptions += String.Format("--password {0} ", Quote(Convert.ToString(envVars["SVN_PASS"]))); }
	}

	public bool Checkout(string url, string path)
	{
		return Run("checkout " + globalOptions + Quote(url) + " " + Quote(path)) == 0;
	}

	public bool Update(string path)
	{
		return Run("update " + globalOptions + Quote(path)) == 0;
	}

	public bool Commit(string path, string comment)
	{
		string sComment = string.Empty;
		// The comment must be non-null. An empty comment adds no -m option.
		if (comment.Length > 0)
		{
			sComment = "-m " + Quote(comment) + " ";
		}
		return Run("commit " + globalOptions + sComment + Quote(path)) == 0;
	}
	
	public bool Lock(string path, bool steal)
	{
		List<string> output;
		List<string> error;
		// In svn lock, --force takes over a lock held by someone else.
		string sSteal = steal?"--force ":string.Empty;
		int err = Run("lock " + globalOptions + sSteal + Quote(path), out output, out error);
		if (err != 0)
		{
			return false;
		}
		else
		{
			// A zero exit code is not enough: if stderr mentions "already locked", the result is
			// still false.
			if (string.Join(" ", error.ToArray()).Contains("already locked"))
			{
				return false;
			}
		}
		return true;
	}

	public bool Unlock(string path)
	{
		return Run("unlock " + globalOptions + Quote(path)) == 0;
	}

	public bool Add(string path)
	{
		return Run("add " + globalOptions + Quote(path)) == 0;
	}

	public bool Delete(string path)
	{
		return Run("delete " + globalOptions + Quote(path)) == 0;
	}
	
	public bool Move(string source, string destination)
	{
		return Run("move " + globalOptions + Quote(source) + " " + Quote(destination)) == 0;
	}

	public bool Revert(string path)
	{
		return Run("revert " + globalOptions + Quote(path)) == 0;
	}

	/// <summary>
	/// Lists the tree recursively, then runs svn info once per entry, so it starts one process per
	/// file. Each "Lock Owner" line adds "path:owner", for example "Art/a.png:builder". The split
	/// limit of 2 keeps owner text that contains colons whole.
	/// </summary>
	public List<string> GetLockedFiles(string url)
	{
		List<string> lined = new List<string>();
		
		List<string> outputList;
		Run("list " + globalOptions + "-R " + Quote(url), out outputList);
		
		foreach (string svnFile in outputList)
		{
			List<string> outputList2;
			Run("info " + globalOptions + Quote(url + "/" + svnFile), out outputList2);
			foreach (string info in outputList2)
			{
				string[] properties = info.Split(new char[]{':'}, 2);
				if (properties[0] == "Lock Owner")
				{
					lined.Add(svnFile + ":" + properties[1].Trim());
				}
			}
		}
		return lined;
		
	}

	/// <summary>
	/// Takes the first "Revision:" line: " 1234" after the colon parses as 1234, because the
	/// default integer style allows surrounding spaces. It returns -1 if no such line is printed,
	/// as when the path is not a working copy.
	/// </summary>
	public int CurrentRevision(string path)
	{
		List<string> output;
		Run("info " + globalOptions + Quote(path), out output);
		foreach(string outLine in output)
		{
			if(outLine.StartsWith ("Revision:"))
			{
				string[] revis = outLine.Split(new char[]{':'});
				return int.Parse(revis[1], CultureInfo.InvariantCulture);
			}
		}
		return -1;
	}

	/// <summary>
	/// Null becomes an empty string, so the argument disappears instead of becoming "". Embedded
	/// quotes are backslash-escaped, so a"b becomes "a\"b".
	/// </summary>
	private static string Quote(string value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		return "\"" + value.Replace("\"", "\\\"") + "\"";
	}

	private int Run(string arguments)
	{
		List<string> output;
		return Run(arguments, out output);
	}

	private int Run(string arguments, out List<string> output)
	{
		List<string> error;
		return Run(arguments, out output, out error);
	}

	private int Run(string arguments, out List<string> output, out List<string> error)
	{
	    Process p = new Process();
	    p.StartInfo = new ProcessStartInfo(SVN_Command, arguments);
	    p.StartInfo.UseShellExecute = false;
	    p.StartInfo.RedirectStandardOutput = true;
		p.StartInfo.RedirectStandardError = true;
	    p.StartInfo.CreateNoWindow = true;
	    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
		p.StartInfo.EnvironmentVariables["PATH"] = Environment.GetEnvironmentVariable("PATH");
	    p.Start();
		
		output = new List<string>();
		error = new List<string>();
		// Copied to a local because an anonymous method cannot capture an out parameter.
		List<string> errorLines = error;
		p.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				// The handler runs on another thread, so additions are locked.
				lock (errorLines) { errorLines.Add(e.Data); }
			}
		};
		p.BeginErrorReadLine();
		string line;
		// stderr is collected in the background while stdout is read here, so neither pipe can
		// fill up and block the tool.
		while ((line = p.StandardOutput.ReadLine()) != null)
		{
			output.Add(line);
		}

		
	    // Waiting without a timeout also lets the asynchronous stderr reader finish, so error is
	    // complete before it is checked.
	    p.WaitForExit();
		
		if (error.Count > 0)
		{
			UnityEngine.Debug.LogWarning(string.Join("\n", error.ToArray()));
		}
		
	    return p.ExitCode;
	}

}
