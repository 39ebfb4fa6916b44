/*
 * Fetches theme-store module listings with signed HTTP GET requests and turns the JSON replies
 * into ResSummary, ResModuleData, ResModuleInfo and ResItem objects. GetModuleData hands the
 * request to StartRequest, which adds a Base64, time-stamped phead argument and an X-Signature
 * header computed over method, path and query. The reply goes through HandleResResult, which
 * checks HTTP success and then the error fields in the body before Parse2ResSummary builds the
 * result. ResItem keeps a static cache of parsed items and reports each new item's version to
 * ResCenter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class ResApiService{
    
    // The store's scheme and host; env SOLITAIRE_STORE_DOMAIN points it at another server.
    static string REQUETS_DOMAIN { get { return Environment.GetEnvironmentVariable("SOLITAIRE_STORE_DOMAIN") ?? "https://store.example"; } }
    const string RESULT_KEY_DATA = "data";
    const string RESULT_KEY_CODE = "errorCode";
    const string RESULT_KEY_MSG = "errorMsg";
    const string RESULT_KEY_STATE = "errorResult";
    const string RESULT_KEY_CHILD_MODULES = "childmodules";
    const string RESULT_KEY_CHILD_ID = "moduleId";
    const string RESULT_KEY_UPDATE_VERSION = "updateversion";
    /// <summary>
    /// Client header fields sent as phead. It stays null until PheadString is assigned, and the
    /// getter writes into it, so the setter must run before the first request.
    /// </summary>
    JSONObject mPheadJson;

    public ResApiService()
    {
    }

    public string PheadString {
        get {
            // Each read stamps the current local time into the shared object before encoding, so
            // two reads give different strings. The requesttime field also stays in mPheadJson
            // afterwards.
            DateTime now = DateTime.Now;
            mPheadJson["requesttime"] = now.ToString("yyyy-MM-dd HH:mm:ss");
            string headString = mPheadJson.ToString();
            byte[] bytes = Encoding.UTF8.GetBytes(headString);  
        	headString = Convert.ToBase64String(bytes);  
            return headString;
        }
        set{
            // Null or empty input yields an empty object.
            mPheadJson = JSON.Parse(string.IsNullOrEmpty(value)?"{}":value).AsObject;
        }
    }

    /// <summary>
    /// The callback receives either the parsed summary and true, or null and false.
    /// </summary>
    public void GetModuleData(string moduleID, Action<ResSummary, bool> callback)
    {
        // moduleID goes into the path as given, and pageId is always "0".
        string api = string.Format("/launcherzthemestore/rest/store/module/{0}", moduleID);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args["pageId"] = "0";

        StartRequest(api, args, (HttpRequest.RequestResult result) =>
        {
            HandleResResult(moduleID, result, callback);
        });
    }

    //网络请求的处理流程
    private void HandleResResult(string moduleId, HttpRequest.RequestResult result, Action<ResSummary, bool> callback)
    {
        // There are two failure levels. result.IsSuccess covers the HTTP exchange, and
        // IsRequestSuccess covers the error fields in the body. In both failure cases the callback
        // gets (null, false) before the log line is written.
        if (result.IsSuccess)
        {
            if (IsRequestSuccess(result.data))
            {
                ResSummary resSummary = Parse2ResSummary(result.data, moduleId);
                callback(resSummary, true);
            }
            else
            {
                callback(null, false);

                Debug.Log("request failure : "+GetErrorMsg(result.data));
            }
        }
        else
        {
            callback(null, false);
            Debug.Log("request failure : http code = "+result.statusCode+"\n"+result.data);
        }
    }

    private void HandleSimpleResult(HttpRequest.RequestResult result, Action<bool> action)
    {
        if (result.statusCode == HttpRequest.RequestResult.STATUS_SUCCESS)
        {
            action(IsRequestSuccess(result.data));
        }
        else
        {
            action(false);
        }
    }

    private bool IsRequestSuccess(string result)
    {
        // Two reply shapes are accepted. If an errorResult object is present it alone decides, and
        // success requires its errorCode to be the string SUCCESS. Otherwise success means the
        // top-level errorCode is absent or 0: {"errorCode":0} and {"data":{}} pass, while
        // {"errorCode":5} fails.
        var root = JSON.Parse(result);
        if( !root[RESULT_KEY_STATE].IsNull ){
            return "SUCCESS".Equals( (string) root[RESULT_KEY_STATE][RESULT_KEY_CODE] );
        }
        return root[RESULT_KEY_CODE].IsNull || root[RESULT_KEY_CODE].AsInt ==  0;
    }

    private string GetErrorMsg(string result)
    {
        // Uses a top-level errorMsg when present, otherwise errorResult.errorMsg.
        var root = JSON.Parse(result);
        if( !root[RESULT_KEY_MSG].IsNull){
            return root[RESULT_KEY_MSG];
        }
        return root[RESULT_KEY_STATE][RESULT_KEY_MSG];
    }

    /**
	 * 配套模式产品结构真难搞  使用这种奇怪的方式解析子模块数据 
	 * @param data
	 * @return
	 */
	private static ResSummary Parse2ResSummary(string data, string moduleID)
    {
        ResSummary summary = new ResSummary();
        var root = JSON.Parse(data);
		JSONNode dataRoot = root[RESULT_KEY_DATA];
        //读取父模块下的子模块信息
        JSONArray childModules = dataRoot[moduleID][RESULT_KEY_CHILD_MODULES].AsArray;
        //读取此模块的版本号
        summary.updateVersion = dataRoot[moduleID][RESULT_KEY_UPDATE_VERSION].AsInt;
        // With no child modules, the requested module itself becomes the only entry of childs, and
        // moduleDic and modulesInfo stay empty.
        if (childModules.Count <= 0)
        {
            summary.childs.Add(ResModuleData.CreateFromJson(dataRoot[moduleID]));
            return summary;
        }

        for (int i = 0; i < childModules.Count; i++)
        {

            ResModuleInfo moduleInfo = ResModuleInfo.CreateFromJson(childModules[i]);
            // Child data is not nested under the parent; each child's contents are read by its
            // moduleId directly under data. For example, if data.A.childmodules lists B, the items
            // come from data.B.
            ResModuleData moduleData = ResModuleData.CreateFromJson(dataRoot[moduleInfo.id]);
            if (string.IsNullOrEmpty(moduleData.name))
            {
                // An empty name falls back to ResConfig.GetSubmoduleName, keyed by the parent id
                // and the child's id.
                moduleData.name = ResConfig.GetSubmoduleName(moduleID, moduleData.id);
            }
            // A repeated child id replaces its moduleDic entry but is appended again to childs and
            // modulesInfo.
            summary.moduleDic[moduleInfo.id] = moduleData;
            summary.childs.Add(moduleData);
            summary.modulesInfo.Add(moduleInfo);
            Debug.Log(">>>Add1:" + moduleInfo.id);
        }

        return summary;
    }

    /**
     * 遵循1.11版Zthemestore REST服务接口入参规范设计API请求
     * @param queryUri 
     * @param args
     * @param callback
     */
    void StartRequest(string queryUri, Dictionary<string, string> args, HttpRequest.OnRequestCallBack callback)
    {
        if (args == null)
        {
            args = new Dictionary<string, string>();
        }
        // phead is always set, replacing any value the caller passed, so args is never empty when
        // the URL is built.
        args["phead"] = GetPHead();
        string url = HttpRequest.AsyncHttpRequest.CombineUrlArgs(REQUETS_DOMAIN + queryUri, args);
        // The signed query string is the text after the first '?', exactly as CombineUrlArgs
        // produced it, so any change to argument encoding or order changes the signature.
        int index = url.IndexOf("?");
        string queryStr = url.Substring(index + 1);

        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("Content-type","application/json");
        // The signature uses queryUri, the path without the domain, so REQUETS_DOMAIN can point
        // elsewhere without changing the signed text.
        header.Add("X-Signature", CreateSignature("GET", queryUri, queryStr, string.Empty));

        HttpRequest.AsyncHttpRequest.Builder builer = new HttpRequest.AsyncHttpRequest.Builder(url).
            SetHeader(header).SetMethod("GET").AddCallback(callback);

        builer.Build().Start();
    }

    string CreateSignature(string method, string uri, string queryStr, string payload)
    {

        // The fields are joined with newlines. For a GET the payload is empty, so the text ends in
        // a newline, for example GET\n/path\nphead=...&pageId=0\n. The Cipher.EncryptMD5 result is
        // then lowercased.
        string toSign = method + '\n' + uri + '\n' + queryStr + "\n" + payload;
        return Cipher.EncryptMD5(toSign).ToLower();
    }

    private string GetPHead()
    {
        return PheadString;
    }



}


public class ResItem : ThumbBean{
    /// <summary>
    /// Shared by both factory methods. CreateFromJson adds entries under the trailing numeric id,
    /// and nothing in this class removes them.
    /// </summary>
    private static Dictionary<string, ResItem> sItemDic = new Dictionary<string, ResItem>();
    public const int UNLOCK_TYPE_UNDIFINE = 0;
    public const int UNLOCK_TYPE_VIDEO = 1;
    public const int UNLOCK_TYPE_SUBSCRIPT = 2;
    public int payType;
    public string price;
    public string downloadUrl;
    public string md5Str;

    public ResItem(int sourceType) : base(sourceType) {}

    #region ThumbBean Implement
    public string ThumbUrl
    {
        get
        {
            // Thumbnails use the same previewUrl filled from the "preview" field.
            return this.previewUrl;
        }
    }
    #endregion

    public static ResItem CreateFromJson(JSONNode source)
    {

        int idInt = -1;
        string pkg = (string)source["pkgname"];
        if (sItemDic.ContainsKey(pkg))
        {
            return sItemDic[pkg];
        }
        // The id is the last dot-separated segment of pkgname: a name ending in ".1234" gives
        // idString "1234" and idInt 1234. A failed TryParse leaves idInt at 0, so the method
        // returns null.
        string[] split = pkg.Split('.');
        string idString = split[split.Length - 1];
        Int32.TryParse(idString, out idInt);
        if (idInt > 0)
        {
            ResItem item = new ResItem(ThemeParser.GetConfigTypeInt(idString));
            item.id = idString;
            item.previewUrl = (string)source["preview"];
            item.payType = source["paytype"].AsInt;
            item.price= (string) source["price"];
			item.downloadUrl = (string) source["downurl"];
            item.md5Str = (string)source["versionName"];
            item.version = (int)source["versionNumber"];
            sItemDic[idString] = item;
            // Each newly parsed item also passes its numeric id and versionNumber to ResCenter.
            ResCenter.Instance.AddVersionItem(idInt, item.version);
            return item;
        }
        return null;
    }
    //注意：当修改服务器后，需要重新修改此方法名称
    public static ResItem CreateByIDStr(string idStr)
    {
        // The cache is checked with idStr exactly as passed. On a miss, the method builds a bare
        // item with only id and type set, and that item is neither cached nor reported to
        // ResCenter.
        if (sItemDic.ContainsKey(idStr))
        {
            return sItemDic[idStr];
        }

        int idInt = -1;
        string[] split = idStr.Split('.');
        string idString = split[split.Length - 1];
        Int32.TryParse(idString, out idInt);
        if (idInt > 0)
        {
            return new ResItem(ThemeParser.GetConfigTypeInt(idString)) {
                id = idString
            };
        }
        return null;
    }

}

public class ResModuleInfo : ThumbBean {
    public string name;

    public ResModuleInfo() : base(ConfigType.Module) {
    }

    public static ResModuleInfo CreateFromJson(JSONNode source)
    {
		// Module info takes its preview URL from bannerInfo.banner.
		return new ResModuleInfo(){
			id = (string) source["moduleId"],
			name = (string) source["moduleName"],
			previewUrl = (string) source["bannerInfo"]["banner"]};
    }
}

public class ResModuleData{
    public string id;
    public string name;
    public List<ResItem> childs;

    public ResModuleData(){
        childs = new List<ResItem>();
    }

    public static ResModuleData CreateFromJson(JSONNode source)
    {

        ResModuleData res = new ResModuleData();
        res.id = (string) source["moduleId"];
		res.name = (string) source["moduleName"];
        var itemsJson = source["contents"].AsArray;
        for (int i = 0; i < itemsJson.Count; i++)
        {
            // Each entry's item fields sit under contentInfo. Entries for which
            // ResItem.CreateFromJson returns null are dropped, so childs can be shorter than
            // contents.
            ResItem item = ResItem.CreateFromJson(itemsJson[i]["contentInfo"]);
            if (item != null)
            {
                res.childs.Add(item);
            }
        }
        
        return res;
    }
}
