/// <summary>
/// Constants for the theme store service: a production and a test base address, request paths for
/// module data and collections, and the result strings a response reports.
/// </summary>
public class ResConstants
{
    public const string DOMAIN = "https://themestore.example"; 

    public const string DOMAIN_TEST = "http://test.themestore.example";

    public const string RES_URI = "/launcherzthemestore/rest/store/module/";

    public const string RES_COLLECT = "/launcherzthemestore/rest/account/collection";

    public const string RES_COLLECT_LIST = "/launcherzthemestore/rest/account/collection/list";

    public const string RESPONSE_SUCCESS = "SUCCESS";

    public const string RESPONSE_ERROR = "FAIL";

    public const string RESPONSE_INVAILD = "INVALID_PARAM";
}
