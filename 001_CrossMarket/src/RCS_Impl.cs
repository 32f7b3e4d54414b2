/*
 * Declares a revision-control interface: path-based operations that each return success as a bool,
 * plus queries for locked file names under a URL and a revision number.
 */
#region USING_DIRECTIVES

using UnityEngine;

using System.Xml.XPath;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;


#endregion

public interface RCS_Impl
{

	bool Checkout ( string url, string path );
	bool Update ( string path );
	bool Commit ( string path, string comment );
	bool Lock ( string path, bool steal );
	bool Unlock(string path);
	bool Add(string path);
	bool Delete(string path);
	bool Move(string source, string destination);
	bool Revert ( string path );
	List<string> GetLockedFiles ( string url );
	int CurrentRevision(string path);
}
