namespace HttpRequest
{
    /// <summary>
    /// Called on the main thread with the result once a request is done.
    /// </summary>
    public delegate void OnRequestCallBack(RequestResult result);
}
