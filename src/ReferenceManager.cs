using UnityEngine;

/// <summary>
/// The scene's managers, through which every script reaches the others.
/// </summary>
public class ReferenceManager : MonoBehaviour
{
    public UserInterfaceManager UserInterfaceManager;
    public NetworkManager NetworkManager;
    public AdsManager AdsManager;
    public MarkerController MarkerController;
    public RouteController RouteController;
    public DataManager DataManager;
    public CalculationManager CalculationManager;
}
