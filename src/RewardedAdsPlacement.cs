/*
 * Initializes Unity Monetization when supported. ShowAd waits until the placement is ready and
 * then shows it. AdsManager then grants 5 calculations for a finished view or 1 for a skipped or
 * failed one, and the advert pop-up is hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Monetization;

public class RewardedAdsPlacement : MonoBehaviour
{
    [SerializeField]
    private ReferenceManager ReferenceOf;

    public string  placementId = "CarreteraFuel";
    private string gameId      = "YOUR_GAME_ID";
    
    void Awake()
    {
        if (Monetization.isSupported)
        {
            Monetization.Initialize(gameId,true);
        }
    }
    
    public void ShowAd()
    {
        StartCoroutine(WaitForAd());
    }

    IEnumerator  WaitForAd()
    {
        // Checks once per frame, with no time limit.
        while (!Monetization.IsReady(placementId ))
        {
            yield return null;
        }

        ShowAdPlacementContent ad = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;

        // If the content is not a ShowAdPlacementContent, nothing is shown and AdFinished never
        // runs, so the pop-up stays visible.
        if (ad != null)
        {
            ad.Show(AdFinished);
        }

    }

    void AdFinished(ShowResult result)
    {

        if (result == ShowResult.Finished)
        {
            ReferenceOf.AdsManager.IncreaseCalculosAvailable(5);
        }
        else if (result == ShowResult.Failed || result == ShowResult.Skipped)
        {
            ReferenceOf.AdsManager.IncreaseCalculosAvailable(1);
        }

        ReferenceOf.UserInterfaceManager.SetAdvertPopUpVisibility(false);
    }

  
}
