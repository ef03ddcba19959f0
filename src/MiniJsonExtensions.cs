/*
 * Extension methods that let a Hashtable, a string-keyed Dictionary of strings or doubles, or a
 * JSON string call straight into MiniJSON's encoder and decoder, adding no logic of their own.
 */
using System.Collections;
using System.Collections.Generic;


/**
 * JSON extension methods for Hashtable, Dictionary and ArrayList
 */
public static class MiniJsonExtensions {
	//////////////////////////////////////////////////////////////
    public static string toJson (this Hashtable	obj) {
        // The encoders share one name and differ only in the receiver type, so the overload is
        // picked at compile time from the static type of the object.
        return MiniJSON.jsonEncode (obj);
    }
	//////////////////////////////////////////////////////////////
    public static string toJson (this Dictionary<string, string> obj) {
        return MiniJSON.jsonEncode (obj);
    }
	//////////////////////////////////////////////////////////////
    public static string toJson (this Dictionary<string, double> obj) {
        return MiniJSON.jsonEncode (obj);
    }
	//////////////////////////////////////////////////////////////
    public static ArrayList arrayListFromJson (this string json) {
        // The "as" cast turns any decoded value that is not an ArrayList into null, for example a
        // JSON object, so callers must check for null.
        return MiniJSON.jsonDecode (json) as ArrayList;
    }
	//////////////////////////////////////////////////////////////
    public static Hashtable hashtableFromJson (this string json) {
        // Likewise yields null unless the decoded top-level value is a Hashtable.
        return MiniJSON.jsonDecode (json) as Hashtable;
    }
}
