/*
 * Wraps HttpWebRequest in a callback-based request that finishes on worker threads but reports on
 * Unity's main thread. Builder assembles the method, the URL with query arguments, headers, body
 * and callbacks. Start registers the request with RequestHandler, writes the body if there is one,
 * then begins the response under a five-second wait that aborts it. Every ending stores a
 * RequestResult in mResult; RequestHandler's Update sees IsDone and runs the callbacks there.
 * Failures without an HTTP response become status -1 with empty data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

namespace HttpRequest
{
	public class AsyncHttpRequest
	{

		// http methods
		public const string GET = "GET";
		public const string POST = "POST";

		const string TAG = "[AsyncHttpRequest]";

		// 接口请求超时时间 单位:毫秒
		const int REQUEST_TIMEOUT = 5 * 1000;

		HttpWebRequest mRequest;
		byte[] mRequestBody;

		/// <summary>
		/// Null until the request ends. It is set on a thread-pool thread and read through IsDone
		/// on the main thread.
		/// </summary>
		RequestResult mResult;
		internal OnRequestCallBack mCallbacks;

		private AsyncHttpRequest(HttpWebRequest request)
		{
			this.mRequest = request;
		}

		/// <summary>
		/// 请求是否已经完成
		/// </summary>
		public bool IsDone
		{
			get { return mResult != null;}
		}

		/// <summary>
		/// 开始发送请求
		/// </summary>
		public void Start()
		{
			// Registered before any network call, so a result set at once, even by a failure in
			// this method, still reaches the callbacks on the next Update.
			RequestHandler.Instance.AddRequest(this);

			// A null or empty body skips the request stream and goes straight to the response.
			if (mRequestBody != null && mRequestBody.Length > 0) {
				//需要传送的数据不为空
				try {
					mRequest.BeginGetRequestStream(OnGetRequestStream, mRequest);
				} catch (Exception e) {
					Log("Got an exception :" + e.Message);
					mResult = new RequestResult(string.Empty, -1);
				}
			} else {
				AsyncGetResponse(mRequest);
			}

			string log = "Start : url = " + mRequest.RequestUri + "\nmethod = " + mRequest.Method + " \nheader = " + mRequest.Headers;
			if (mRequestBody != null) {
				// The body bytes are decoded with the platform default encoding only for this log
				// line.
				log += "\ncontent:" + Encoding.Default.GetString(mRequestBody);
			}
			Log(log);
		}

		/// <summary>
		/// 取消请求
		/// </summary>
		public void Cancel()
		{
			// Abort makes a pending begin call end with an exception, which OnGetRequestStream or
			// OnResponse turns into status -1.
			mRequest.Abort();
		}


		private void OnGetRequestStream(IAsyncResult result)
		{
			HttpWebRequest request = (HttpWebRequest)result.AsyncState;
			try {
				using (Stream stream = request.EndGetRequestStream(result)) {
					stream.Write(mRequestBody, 0, mRequestBody.Length);
				}
				AsyncGetResponse(request);
			} catch (Exception e) {
				// A failed connect or write ends the request with status -1, as a failed response does.
				Log("Got an exception :" + e.Message);
				mResult = new RequestResult(string.Empty, -1);
			}
		}

		public class RequestState
		{
			public HttpWebRequest request = null;
			public HttpWebResponse response = null;

			public RequestState()
			{
				request = null;
				response = null;
			}
		}

		/// <summary>
		/// Starts the response and registers a one-shot wait on its handle. If the handle is not
		/// signaled within REQUEST_TIMEOUT (5000 ms), TimeoutCallback aborts the request, so
		/// OnResponse still runs and records -1.
		/// </summary>
		private void AsyncGetResponse(HttpWebRequest request)
		{
			RequestState state = new RequestState();
			state.request = request;
			//开始异步接收响应
			IAsyncResult result = request.BeginGetResponse(OnResponse, state);
			//注册超时监听
			ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, TimeoutCallback, request, REQUEST_TIMEOUT, true);
		}

		private void OnResponse(IAsyncResult result)
		{
			RequestState state = (RequestState)result.AsyncState;
			HttpWebRequest request = state.request;
			HttpWebResponse response = null;

			try {
				// Any response that does not throw is recorded with the default status 200,
				// whatever its actual code.
				response = (HttpWebResponse)mRequest.EndGetResponse(result);                //请求成功
				string str = GetResponseStr(response);
				mResult = new RequestResult(str);
				Log("request success : \n " + mResult.data);
			} catch (WebException e) {
				string log = "" + request.RequestUri + "\n";
				if (e.Status == WebExceptionStatus.ProtocolError) {             //如返回错误码为4xx或5xx 会走此分支，网络可用         
					// For 4xx and 5xx the exception carries the server's response, so its body and
					// code are kept. For example, a 404 gives statusCode 404 and data set to the
					// error body.
					response = (HttpWebResponse)e.Response;
					string str = GetResponseStr(response);
					log += string.Format("\ncode = {0}\ndescription = {1}\ndata = {2}",
										response.StatusCode,
										response.StatusDescription, str);
					mResult = new RequestResult(str, (int)response.StatusCode);
				} else if (e.Status == WebExceptionStatus.Timeout) {             // 连接超时
					log += "Request time out";
					mResult = new RequestResult(string.Empty, -1);
				} else if (e.Status == WebExceptionStatus.NameResolutionFailure) {  // host 解析失败
					log += e.Status + " " + e.Message;
					mResult = new RequestResult(string.Empty, -1);
				} else {
					log += e.Status + " " + e.Message;
					mResult = new RequestResult(string.Empty, -1);
				}
				Log(log);
			} catch (Exception e) {
				// Any other failure, e.g. the connection dropping while the body is read.
				Log(request.RequestUri + "\n" + e.Message);
				mResult = new RequestResult(string.Empty, -1);
			} finally {
				// Closes the success response and the error response taken from e.Response alike.
				if (response != null) {
					response.Close();
				}
			}
		}

		/// <summary>
		/// 获取请求所请求的地址
		/// </summary>
		public string GetUrl()
		{
			return mRequest.RequestUri.ToString();
		}

		public void AddCallback(OnRequestCallBack callback)
		{
			// Adds to the multicast delegate. Callbacks added before delivery each run once, in
			// the order added.
			mCallbacks += callback;
		}

		internal void InvokeCallBack()
		{
			//主线程调用回调
			if (mCallbacks != null) {
				mCallbacks(mResult);
			}
		}

		private string GetResponseStr(HttpWebResponse response)
		{
			Stream stream = response.GetResponseStream();
			string str = string.Empty;
			// Always decodes as UTF-8, whatever charset the response declares; disposing the
			// reader also closes the stream.
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8)) {
				str = reader.ReadToEnd();
			}
			return str;
		}

		private void SetBody(byte[] body)
		{
			this.mRequestBody = body;
		}

		private void SetCallbacks(OnRequestCallBack callbacks)
		{
			mCallbacks = callbacks;
		}

		public class Builder
		{
			private string method;
			private string url;
			private Dictionary<string, string> headers;
			private Dictionary<string, string> args;
			private OnRequestCallBack callbacks;
			private byte[] body;

			public Builder(string url)
			{
				this.url = url;
			}


			/// <summary>
			/// Replaces any earlier header dictionary rather than merging with it.
			/// </summary>
			public Builder SetHeader(Dictionary<string, string> headers)
			{
				this.headers = headers;
				return this;
			}

			public Builder SetMethod(string method)
			{
				this.method = method;
				return this;
			}

			public Builder SetQueryArgs(Dictionary<string, string> args)
			{
				this.args = args;
				return this;
			}

			public Builder SetBody(byte[] body)
			{
				this.body = body;
				return this;
			}

			public Builder AddCallback(OnRequestCallBack callback)
			{
				this.callbacks += callback;
				return this;
			}

			public AsyncHttpRequest Build()
			{
				// With no method set, Build throws; there is no default to GET.
				if (string.IsNullOrEmpty(method)) {
					throw new Exception("Http method not set");
				}
				if (args != null && args.Count != 0) {
					url = AsyncHttpRequest.CombineUrlArgs(url, args);
				}
				HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
				request.Method = method;
				if (headers != null && headers.Count != 0) {
					foreach (var h in headers) {
						// Content type must go through the property, since HttpWebRequest does not
						// allow setting it through Headers; the key match ignores case.
						if ("Content-type".Equals(h.Key, StringComparison.OrdinalIgnoreCase)) {
							request.ContentType = h.Value;
						} else {
							request.Headers[h.Key] = h.Value;
						}
					}
				}

				AsyncHttpRequest req = new AsyncHttpRequest(request);
				req.SetBody(body);
				req.SetCallbacks(callbacks);
				return req;
			}

		}

		/// <summary>
		/// Appends '?' and then key=value&amp; for each pair, skipping pairs with an empty key or
		/// value, and finally drops the last character. For example, 'u' with {a:'1', b:''} becomes
		/// 'u?a=1&amp;' and then 'u?a=1'. If every pair is skipped, the '?' itself is dropped and
		/// 'u' remains. Keys and values are appended as given.
		/// </summary>
		public static string CombineUrlArgs(string uri, Dictionary<string, string> args)
		{
			StringBuilder builder = new StringBuilder(uri);
			if (args.Count > 0) {
				builder.Append("?");
			}
			foreach (var arg in args) {
				if (string.IsNullOrEmpty(arg.Key) || string.IsNullOrEmpty(arg.Value)) continue;
				builder.Append(arg.Key).Append("=").Append(arg.Value).Append("&");
			}

			String str = builder.ToString();
			return str.Remove(str.Length - 1, 1);
		}

		private void Log(string message)
		{
			Debug.Log(TAG + "\n" + message);
		}

		/// <summary>
		/// Runs on a thread-pool thread; timedOut is false when the response finished first, and
		/// then nothing happens.
		/// </summary>
		private static void TimeoutCallback(object state, bool timedOut)
		{
			if (timedOut) {
				HttpWebRequest request = state as HttpWebRequest;
				if (request != null) {
					request.Abort();
				}
			}
		}
	}
}
