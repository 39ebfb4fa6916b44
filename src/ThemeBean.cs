/*
 * Serializable record for one theme item, with -1 defaults marking fields not yet filled in.
 * Equality and hashing rest only on id, so two beans with the same id compare equal even when
 * their type, price or URLs differ.
 */
using System;
using UnityEngine;

[Serializable]
public class ThemeBean {
	public ThemeConfigType type;
	public int tab;
	public int id = -1;
	public int bundleType = -1;
	public int sourceId = -1;
	public int price = -1;
	public int version;
    public int winCount = -1;
	public string thumbUrl = string.Empty;
	public string downUrl = string.Empty;

    public int weight = -1;

	public override string ToString() {
		return "[ThemeBean]" 
			+ "{ id : " + id
			+ " ,bundleType = " + bundleType
			+ " ,type = " + type.ToString()
			+ " ,sourceId = " + sourceId
			+ " ,price = " + price
			+ " ,tab = " + tab
			+ " ,weight = " + weight
			+ " ,winCount = " + winCount
			+ " ,thumbUrl = " + thumbUrl
			+ " ,downUrl = " + downUrl
			+ "}";
	}

	/// <summary>
	/// A null argument or one of another type gives false. For a ThemeBean, the comparison reduces
	/// to comparing the two ids through GetHashCode.
	/// </summary>
	public override bool Equals(System.Object obj) {
		if (obj is ThemeBean) {
			ThemeBean bean = (ThemeBean)obj;
			return GetHashCode() == bean.GetHashCode();
		}
		return false;
	}

	public override int GetHashCode() {
		// The hash is the id itself, which keeps it consistent with Equals. Changing id after the
		// bean is stored in a hash-based collection would leave it under the old bucket.
		return this.id;
	}
}
