/*
 * Extracts the HTTP status code from a WWW response's STATUS header.
 */
using System;
using UnityEngine;

public class WWWUtils
{
	public const int RESPONSE_CODE_SUCCESS = 200;
	public const int RESPONSE_CODE_INVALID = -1;

	private const string KEY_STATUS_CODE = "STATUS";

	/// <summary>
	/// 当响应无效时返回 -1
	/// </summary>
	public static int GetResponseCode(WWW www)
	{
		int code = RESPONSE_CODE_INVALID;
		if (www.responseHeaders != null) {
			string status;
			if (www.responseHeaders.ContainsKey(KEY_STATUS_CODE)) {
				status = www.responseHeaders[KEY_STATUS_CODE];
			} else {
				status = "Code -1 .";
			}
			// Needs at least three space-separated parts and parses the second, so 'HTTP/1.1 404
			// Not Found' gives 404. A missing header falls back to 'Code -1 .', which parses to
			// -1.
			string[] st = status.Split(' ');
			if (st.Length < 3 || !int.TryParse(st[1], out code)) {
				Debug.Log(www.url + "\nresponse status invalid -> " + status);
			}
		}
		return code;
	}
}
