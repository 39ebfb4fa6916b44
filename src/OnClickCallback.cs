/*
 * Starts an in-app purchase from a configured button. It reads skuid, rewards and mutexes from
 * parameters, registers a handler with IapManager under the skuid and requests the purchase. The
 * handler grants each listed reward and records the mutexes in the activity_mutexs pref, which
 * Prechecker.ActivityMutexAvailable checks.
 */
using System;
using UnityEngine;

public class OnClickCallback : GenericCallback
{

	#region "Callback"

	public void OnClickIap()
	{
		string skuid = string.Empty;
		string[] mutexes = null;
		SimpleJSON.JSONArray rewardsJson = SimpleJSON.JSONNode.Parse("[]").AsArray;

		// Each value passes through StringUtils.RetrieveString first; rewards and mutexes hold
		// JSON array strings.
		for (int i = 0; i < parameters.Length; ++i) {
			if (parameters[i].name == "skuid") {
				skuid = StringUtils.RetrieveString(parameters[i].value);
			} else if (parameters[i].name == "rewards") {
				string rewardsString = StringUtils.RetrieveString(parameters[i].value);
				rewardsJson = SimpleJSON.JSON.Parse(rewardsString).AsArray;
			} else if (parameters[i].name == "mutexes") {
				string mutexString = StringUtils.RetrieveString(parameters[i].value);
				SimpleJSON.JSONArray m = SimpleJSON.JSON.Parse(mutexString).AsArray;
				mutexes = new string[m.Count];
				for (int j = 0; j < m.Count; ++j) {
					mutexes[j] = m[j].Value;
				}
			}
		}

		// Without a mutexes parameter, the skuid itself is the only mutex.
		if (mutexes == null) {
			mutexes = new string[] { skuid };
		}

		Action<string> iapHandle = (string skuid_ignore) => {

			for (int i = 0; i < rewardsJson.Count; ++i) {
				SimpleJSON.JSONObject each = rewardsJson[i].AsObject;
				string category = each["category"];
				print("category = " + category);
				// Reward entries of any other category are skipped.
				if (category == "coin") {
					int count = each["count"].AsInt;
					ResourceController.GetInstance().GainCoins(count, true, 1);
					print("coin ++ " + count);
				} else if (category == "theme") {
					int id = each["id"].AsInt;

					OwnedItems.GetInstance().SetOwnedCount(id, 1);
					OwnedItems.GetInstance().OutputToPrefs();
					print("item ++ " + id);
				}
			}

			string prevMutexs = Prefs.Instance.GetString("activity_mutexs");
			// Appends to the comma-joined list: stored 'a' plus ['b','c'] gives 'a,b,c', and an
			// empty store starts without a leading comma.
			for (int i = 0; i < mutexes.Length; ++i) {
				if (prevMutexs == string.Empty)
					prevMutexs = mutexes[i];
				else
					prevMutexs = prevMutexs + "," + mutexes[i];
			}
			Prefs.Instance.SetString("activity_mutexs", prevMutexs);
			Prefs.Instance.Save();
		};

		IapManager.AddHandle(skuid, iapHandle);
		IapManager.Purchase(skuid);

		print("OnClickIap skuid = " + skuid + " rewards = " + rewardsJson.ToString());
	}

	#endregion "Callback"
};
