using UnityEngine;

/// <summary>
/// The round-trip switch.
/// </summary>
public class IdaVueltaSwitch : MonoBehaviour
{
    public bool IsOn;

    public void SwitchOff()
    {
        IsOn = false;
    }
}
