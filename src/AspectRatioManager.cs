/*
 * On narrow screens, where width divided by height is at most 0.5 (1080×2400 gives 0.45),
 * activates the thin-layout objects and deactivates the others. Wider screens keep the objects as
 * the scene set them.
 */
using System.Collections.Generic;
using UnityEngine;

public class AspectRatioManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> listOfUiForThinAspectRatio;

    [SerializeField]
    private List<GameObject> listOfUiForOtherAspectRatio;

    void Awake()
    {
        Debug.Log(Camera.main.aspect);

        if (Camera.main.aspect <= 0.5f)
        {
            foreach (var item in listOfUiForThinAspectRatio)
            {
                item.SetActive(true);
            }

            foreach (var uiToIgnore in listOfUiForOtherAspectRatio)
            {
                uiToIgnore.SetActive(false);
            }
        }
    }
}
