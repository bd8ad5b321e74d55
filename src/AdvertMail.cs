/*
 * Cycles the banner image through the sprite list in order, repeating forever and showing each
 * sprite for timeToChangeBanner seconds (3 by default).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvertMail : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> listOfSprite;

    [SerializeField]
    private Image bannerImage;

    [SerializeField]
    private float timeToChangeBanner = 3f;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so each wait yields instead of blocking the
    /// frame.
    /// </summary>
    IEnumerator Start()
    {
        while (true)
        {
            foreach (var ad in listOfSprite)
            {
                bannerImage.sprite = ad;
                yield return new WaitForSeconds(timeToChangeBanner);
            }
        }
    }
}
