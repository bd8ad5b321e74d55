/*
 * Builds the four endpoint URLs from the serialized serverUrl and posts forms to them in a
 * coroutine. The reply body reaches the caller through the callback once the request has ended.
 */
using System;
using System.Collections;
using UnityEngine;

public class NetworkManager : MonoBehaviour
{
    [SerializeField]
    private string serverUrl;

    public string ServerUrlCacheSelect { get { return serverUrl + "/cache/select"; } }
    public string ServerUrlCacheInsert { get { return serverUrl + "/cache/insert"; } }
    public string ServerUrlUserCalculosAvailableSelect { get { return serverUrl + "/calculos/select"; } }
    public string ServerUrlUserCalculosAvailableUpdate { get { return serverUrl + "/calculos/update"; } }

    /// <summary>
    /// Posts the form and hands the reply to the callback, or string.Empty on any error.
    /// </summary>
    public void SendDataServer(WWWForm form, string url, string crc, Action<string> callback)
    {
        StartCoroutine(SendDataServerCoroutine(form, url, callback));
    }

    IEnumerator SendDataServerCoroutine(WWWForm form, string url, Action<string> callback)
    {
        using (WWW www = new WWW(url, form))
        {
            yield return www;

            // A failed request and an empty reply both give the callback an empty string.
            string response = String.IsNullOrEmpty(www.error) ? www.text : string.Empty;
            // A null callback is allowed; the request is still sent.
            if (callback != null)
            {
                callback(response);
            }
        }
    }
}
