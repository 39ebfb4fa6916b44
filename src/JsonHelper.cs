/*
 * Unity's JsonUtility maps JSON only onto object types, so arrays are boxed in a serializable
 * Wrapper with a single "array" field. The Simple methods read or write that wrapped shape
 * directly, while the object methods pass straight through.
 */
using UnityEngine;

/// <summary>
/// 将一下方法，导入你的项目
/// </summary>
public class JsonHelper
{
    //从一个Json串生成对象信息
    public static T[] GetArrayFromJsonSimple<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.array;
    }

    //从一个JSon对象串生成对象数组
    public static T[] GetArrayFromJson<T>(string json)
    {
        // Bare array text is wrapped before parsing: "[1,2]" becomes { "array": [1,2]}.
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    //将对象数组转为Json格式
    public static string GetJsonFromArraySimple<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.array = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static T GetObjectFromJson<T>(string json)
    {
        return JsonUtility.FromJson<T>(json);
    }

    public static string GetJsonFromObject<T>(T obj)
    {
        return JsonUtility.ToJson(obj);
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
