/*
 * Keeps the number of calculations this device may still run. Start asks the server for the count,
 * keyed by the device identifier. The callback takes the server's number if there is one, else the
 * PlayerPrefs copy, else 5. It then shows the count and enables Update's periodic save. Increase
 * and decrease send an update request and adopt the server's reply, falling back to local
 * arithmetic when the reply is empty. The count goes to PlayerPrefs roughly every 10 seconds, on
 * pause and on quit, but only when it changed since the last write.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    [SerializeField]
    ReferenceManager ReferenceOf;

    private int numberOfCalculationsAvailable;
    /// <summary>
    /// Starts at -1 so the first save writes even a count of 0.
    /// </summary>
    private int previousNumberOfCalculationsAvailable = -1;
    private const string playerPrefKeyCalculationsAvailable = "CalculationsAvailable";

    private int timeToSave = 10;
    private float currentTimeToSave;

    private bool isInit;

    void Update()
    {
        if (!isInit)
        {
            return;
        }

        // The timer accumulates frame time, so the save happens on the first frame after more than
        // 10 seconds, then the timer restarts.
        if (currentTimeToSave > timeToSave)
        {
            SaveCalculationsAvailableLocally();
            currentTimeToSave = 0;
        }

        currentTimeToSave += Time.deltaTime;
    }

    void Start()
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("id_user", deviceId);
        form.AddField("crc_content", deviceId);

        ReferenceOf.NetworkManager.SendDataServer(form, ReferenceOf.NetworkManager.ServerUrlUserCalculosAvailableSelect , deviceId, InitialCheckOnCalculationsAvailable);
    }

    void InitialCheckOnCalculationsAvailable(string response)
    {
        if (!string.IsNullOrEmpty(response))
        {
            // int.Parse throws if a non-empty reply is not an integer.
            numberOfCalculationsAvailable = int.Parse(response);
        }
        else if (PlayerPrefs.HasKey(playerPrefKeyCalculationsAvailable))
        {
            numberOfCalculationsAvailable = PlayerPrefs.GetInt(playerPrefKeyCalculationsAvailable);
        }
        else
        {
            numberOfCalculationsAvailable = 5;
        }

        ReferenceOf.UserInterfaceManager.SetNumberOfCalculosAvailable(numberOfCalculationsAvailable);
        // Until this runs, Update returns early, so the periodic save never runs while the count
        // is still its default 0.
        isInit = true;
    }

    public void IncreaseCalculosAvailable(int value)
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("id_user", deviceId);
        form.AddField("type", "add");
        form.AddField("value", value);
        form.AddField("crc_content", deviceId);
        ReferenceOf.NetworkManager.SendDataServer(form, ReferenceOf.NetworkManager.ServerUrlUserCalculosAvailableUpdate, deviceId, IncreaseCalculosAvailableCallback);
    }

    void IncreaseCalculosAvailableCallback(string response)
    {
        if (!string.IsNullOrEmpty(response))
        {
            numberOfCalculationsAvailable = int.Parse(response);
        }
        else
        {
            // An empty reply adds 5 locally, independent of the value that was sent.
            numberOfCalculationsAvailable += 5;
        }

        ReferenceOf.UserInterfaceManager.SetNumberOfCalculosAvailable(numberOfCalculationsAvailable);
    }

    public void DecreaseCalculosAvailable()
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        WWWForm form = new WWWForm();
        form.AddField("id_user", deviceId);
        form.AddField("type", "remove");
        form.AddField("crc_content", deviceId);
        ReferenceOf.NetworkManager.SendDataServer(form, ReferenceOf.NetworkManager.ServerUrlUserCalculosAvailableUpdate, deviceId, DecreaseCalculosAvailableCallback);
    }

    void DecreaseCalculosAvailableCallback(string response)
    {
        if (!string.IsNullOrEmpty(response))
        {
            numberOfCalculationsAvailable = int.Parse(response);
        }
        else
        {
            // An empty reply lowers the local count by one.
            numberOfCalculationsAvailable--;
        }

        ReferenceOf.UserInterfaceManager.SetNumberOfCalculosAvailable(numberOfCalculationsAvailable);
    }


    public bool CheckIfUserHaveCalculationAvailable()
    {
        // Only a positive count allows another calculation.
        return numberOfCalculationsAvailable > 0;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveCalculationsAvailableLocally();
        }
    }

    void OnApplicationQuit()
    {
        SaveCalculationsAvailableLocally();
    }

    void SaveCalculationsAvailableLocally()
    {
        // Skipping unchanged values keeps repeated timer ticks from rewriting PlayerPrefs.
        if (previousNumberOfCalculationsAvailable == numberOfCalculationsAvailable)
        {
            return;
        }
        PlayerPrefs.SetInt(playerPrefKeyCalculationsAvailable, numberOfCalculationsAvailable);
        PlayerPrefs.Save();
        previousNumberOfCalculationsAvailable = numberOfCalculationsAvailable;
    }
}
