using System;
using System.Threading.Tasks;
using UnityEngine.Networking;

/// <summary>
/// One UnityWebRequest GET that can be awaited.
/// </summary>
public class UnityWebRequestAsync : IDisposable
{
    public UnityWebRequest Request;

    /// <summary>
    /// Returns the request's error text, "" on success.
    /// </summary>
    public Task<string> DownloadAsync(string url)
    {
        var tcs = new TaskCompletionSource<string>();
        Request = UnityWebRequest.Get(url);
        Request.SendWebRequest().completed += operation => tcs.TrySetResult(Request.error ?? "");
        return tcs.Task;
    }

    public void Dispose()
    {
        Request?.Dispose();
        Request = null;
    }
}
