/*
 * Gives types JSON round-tripping through Unity's JsonUtility, parsing into T and serializing the
 * runtime object.
 */
using UnityEngine;

public class JsonEntity<T>
{
	public static T FromJson(string str)
	{
		return JsonUtility.FromJson<T> (str);
	}

	public override string ToString()
	{
		return JsonUtility.ToJson (this);
	}
}
