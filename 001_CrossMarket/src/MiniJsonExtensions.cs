/*
 * Extension methods that pass hashtables and string dictionaries to MiniJSON_OLD for JSON
 * encoding, and decode JSON strings back into ArrayList or Hashtable through it.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public static class MiniJsonExtensions  {
    public static string toJson (this Hashtable obj) {
	    return MiniJSON_OLD.jsonEncode(obj);
    }

    public static string toJson( this Dictionary<string, string> obj ) {
	    return MiniJSON_OLD.jsonEncode(obj);
    }

    /// <summary>
    /// Yields null whenever the decoded value is not an ArrayList, because the as cast returns null
    /// instead of throwing; hashtableFromJson below behaves the same way for Hashtable.
    /// </summary>
    public static ArrayList arrayListFromJson( this string json ) {
	    return MiniJSON_OLD.jsonDecode(json) as ArrayList;
    }

    public static Hashtable hashtableFromJson( this string json ) {
	    return MiniJSON_OLD.jsonDecode(json) as Hashtable;
    }
    

}
