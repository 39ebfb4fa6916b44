/*
 * Keeps pending AsyncHttpRequests on a persistent GameObject and, each frame, removes the finished
 * ones and runs their callbacks on the main thread.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HttpRequest
{
	public class RequestHandler : MonoBehaviour
	{

		private const string NAME_OBJ = "RequestHandler";

		static RequestHandler sInstance;

		List<AsyncHttpRequest> mRequests = new List<AsyncHttpRequest>();

		internal static RequestHandler Instance
		{
			get {
				if (sInstance == null) {
					var go = new GameObject(NAME_OBJ);
					sInstance = go.AddComponent<RequestHandler>();
				}
				return sInstance;
			}
		}

		void Awake()
		{
			DontDestroyOnLoad(this.gameObject);
		}

		void Update()
		{
			// Count is read on every pass and i steps back after a removal, so no entry is skipped
			// and requests added by a callback are seen in the same loop.
			for (int i = 0; i < mRequests.Count; i++) {
				AsyncHttpRequest req = mRequests[i];
				if (req.IsDone) {
					mRequests.Remove(req);
					i--;
					req.InvokeCallBack();
				}
			}
		}

		internal void AddRequest(AsyncHttpRequest request)
		{
			mRequests.Add(request);
		}
	}
}
