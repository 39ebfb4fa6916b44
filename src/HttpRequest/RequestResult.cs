namespace HttpRequest
{

	/// <summary>
	/// Result of one request: 200 with the body, another HTTP code with the error body, or -1 with
	/// an empty string when no response was read.
	/// </summary>
	public class RequestResult
	{
		public const int STATUS_SUCCESS = 200;

		public int statusCode;

		/// <summary>
		//  返回内容,
		/// 如果 statusCode 非200,返回的将是服务端返回的错误原因(如果有的话)
		/// statusCode 为 -1 时 data = "",表示读取数据出错(超时,解析,或无网络时)
		/// </summary>
		public string data;

		public RequestResult(string data, int statusCode = STATUS_SUCCESS)
		{
			this.data = data;
			this.statusCode = statusCode;
		}

		public bool IsSuccess
		{
			get { return this.statusCode == STATUS_SUCCESS; }
		}

	}

}
