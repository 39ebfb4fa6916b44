/*
 * Describes a resource list: module data by key, module info, child entries and two version
 * numbers. IsEmpty is true only when all three collections are empty, which ResCenter checks
 * before reusing a cached summary.
 */
using System.Collections.Generic;

/// <summary>
/// 资源列表
/// </summary>
public class ResSummary
{
    public Dictionary<string, ResModuleData> moduleDic;
    public List<ResModuleInfo> modulesInfo;
    public List<ResModuleData> childs;
    public int updateVersion;
    public int versionNumber;

    public ResSummary()
    {
        moduleDic = new Dictionary<string, ResModuleData>();
        modulesInfo = new List<ResModuleInfo>();
        childs = new List<ResModuleData>();
    }

    public bool IsEmpty
    {
        get { return moduleDic.Count <= 0 && modulesInfo.Count <= 0 && childs.Count <= 0; }
    }
}
