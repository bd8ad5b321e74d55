/*
 * Posts a fixed places query as JSON and logs the response status and body; RequestGeocoder and
 * OnValidate both start the same GetGeo coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TestGeoCoder : MonoBehaviour
{
    public string GoogleKey = "YOUR_GOOGLE_API_KEY";
    string googlePlacesTextSearchUrl = "https://maps.googleapis.com/maps/api/place/textsearch/json?query=";
    public InputField Direction;

    public void RequestGeocoder()
	{
        StartCoroutine(GetGeo());
    }

    void OnValidate()
    {
        StartCoroutine(GetGeo());
    }

    /// <summary>
    /// JsonUtility serializes this into the request body, so its public fields become the JSON
    /// keys.
    /// </summary>
    public class AlgoliaQuery
    {
        public string query;
        public string type = "address";
        public string language = "cl";
        public string countries = "cl";

    }

    IEnumerator GetGeo()
    {
        AlgoliaQuery algoQuery = new AlgoliaQuery();
        algoQuery.query = "temuco";
        Debug.Log(algoQuery.type);

        string query = JsonUtility.ToJson(algoQuery);

        // The using block disposes the request after the response has been logged.
        using (UnityWebRequest placeRequest = new UnityWebRequest("https://places-dsn.algolia.net/1/places/query", "POST"))
        {
            byte[] bodyRaw = Encoding.UTF8.GetBytes(query);
            placeRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            placeRequest.downloadHandler = new DownloadHandlerBuffer();
            // Marks the body as JSON, and the next two headers take the application id and key
            // from CarreteraAppInfo.
            placeRequest.SetRequestHeader("Content-Type", "application/json");
            placeRequest.SetRequestHeader("X-Algolia-Application-Id", CarreteraAppInfo.AlgoliaApplicationId);
            placeRequest.SetRequestHeader("X-Algolia-API-Key", CarreteraAppInfo.AlgoliaApiKey);


            // Waits until the request finishes. The status code and body are logged even when the
            // request fails.
            yield return placeRequest.SendWebRequest();
            Debug.Log("Status Code: " + placeRequest.responseCode);
            Debug.Log(placeRequest.downloadHandler.text);
        }

    }
}
