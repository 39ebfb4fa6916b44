/*
 * Maps calendar days to game numbers. The numbers come from a JSON table in Resources, and the
 * list is cycled by the count of days since a fixed start date. Load must run before the other
 * methods, which all read sData.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// 每日卡牌分配选择器，用于根据日期确定每日挑战游戏编号
/// </summary>
public class CardDistributionSelector
{
    /// <summary>
    /// 卡牌分配资源文件路径
    /// </summary>
    private const string PATH_FILE = "Excel2Json/card_library_Tablib Dataset";

    /// <summary>
    /// 标记是否已加载卡牌分配数据
    /// </summary>
    private static bool isLoaded = false;
    
    /// <summary>
    /// 每日挑战起始日期
    /// </summary>
    private static DateTime sStartDate;

    /// <summary>
    /// 存储卡牌分配数值的列表
    /// </summary>
    private static List<int> sData = new List<int>();

    /// <summary>
    /// 从资源文件加载卡牌分配数据
    /// </summary>
    public static void Load()
    {
        isLoaded = true;
        TextAsset asset = Resources.Load<TextAsset>(PATH_FILE);
        JSONArray jsonArray = JSON.Parse(asset.text)["array"].AsArray;
        for (int i = 0; i < jsonArray.Count; i++)
        {
            // Int32.Parse throws on a value that is not an integer.
            sData.Add(Int32.Parse(jsonArray[i]["value"]));
        }
        sStartDate = new DateTime(2017, 8, 1);
        Resources.UnloadAsset(asset);
    }

    /// <summary>
    /// 根据指定时间获取对应的卡牌分配值（游戏编号）
    /// </summary>
    /// <param name="time">目标时间</param>
    /// <returns>对应时间的卡牌分配值</returns>
    public static int GetDistributionValue(DateTime time)
    {
        int days = GetIntervalDays(time);
        // The C# remainder is negative for days before the start date. For example, -1 with 10
        // entries gives -1, which the next step turns into 9, the last entry. An empty list makes
        // this line divide by zero.
        int index = days % sData.Count;
        if (index < 0)
        {
            index += sData.Count;
        }
        return sData[index];
    }

    /// <summary>
    /// 计算指定日期距离起始日期的天数
    /// </summary>
    /// <param name="date">目标日期</param>
    /// <returns>距离起始日期的天数</returns>
    public static int GetIntervalDays(DateTime date)
    {
        // Drops the time of day, so any hour of the same date gives the same count.
        date = new DateTime(date.Year, date.Month, date.Day);
        return (date - sStartDate).Days;
    }

    /// <summary>
    /// 获取卡牌分配数据的容量（总数）
    /// </summary>
    /// <returns>卡牌分配数据的总数</returns>
    public static int GetCapacity()
    {
        return sData.Count;
    }

    /// <summary>
    /// 根据索引获取对应的游戏编号
    /// </summary>
    /// <param name="index">索引位置</param>
    /// <returns>对应位置的游戏编号</returns>
    public static int GetGameNumber(int index)
    {
        return sData[index];
    }
}
