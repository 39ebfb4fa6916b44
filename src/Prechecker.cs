/*
 * Evaluates a JSON precondition of a function name plus params, dispatched to one of three checks,
 * with a Not prefix for negation.
 */
using UnityEngine;

public class Prechecker
{
	static public bool RunCheck(SimpleJSON.JSONNode precheckJson)
	{
		string function = precheckJson["function"];
		SimpleJSON.JSONNode parameters = precheckJson["params"];

		return RunCheck(function, parameters);
	}

	static public bool RunCheck(string function, SimpleJSON.JSONNode parameters)
	{
		if (function == "ItemsNotBought") {
			return ItemsNotBought(parameters);
		} else if (function == "AlwaysTrue") {
			return AlwaysTrue(parameters);
		} else if (function == "ActivityMutexAvailable") {
			return ActivityMutexAvailable(parameters);
		} else if (function.IndexOf("Not") == 0) {
			return !RunCheck(function.Substring("Not".Length), parameters);
		}

		return false;
	}

	static public bool ItemsNotBought(SimpleJSON.JSONNode parameters)
	{
		bool b = true;
		SimpleJSON.JSONArray items = parameters["items"].AsArray;
		// True when no listed theme is owned. Other categories are ignored, an empty list gives
		// true, and the loop stops at the first owned theme.
		for (int i = 0; b && i < items.Count; ++i) {
			SimpleJSON.JSONObject eachItem = items[i].AsObject;
			string category = eachItem["category"];
			if (category == "theme") {
				b = OwnedItems.GetInstance().GetOwnedCount(eachItem["id"].AsInt) == 0;
			}
		}
		return b;
	}

	static public bool ActivityMutexAvailable(SimpleJSON.JSONNode parameters)
	{
		bool b = true;
		// Parameters are the mutex array itself. Each mutex is looked up with Contains in the
		// whole comma-joined pref, and any hit makes the result false.
		SimpleJSON.JSONArray mutexes = parameters.AsArray;
		string prevMutexs = Prefs.Instance.GetString("activity_mutexs");
		for (int i = 0; b && i < mutexes.Count; ++i) {
			string mutex = mutexes[i];
			b = (prevMutexs.Contains(mutex) ? false : true);
		}
		return b;
	}

	static public bool AlwaysTrue(SimpleJSON.JSONNode parameters)
	{
		return true;
	}
}
