/*
 * Drives the screen. Start restores saved input texts, and Calcular spends a calculation or shows
 * the ad pop-up. The other public methods toggle panels, fill texts and tint the hour buttons.
 * SetResults reads CalculationManager.resultado, so it has to run after a calculation has filled
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UserInterfaceManager : MonoBehaviour
{
    [SerializeField]
    private ReferenceManager ReferenceOf;

    public List<TypeOfInputField> ListOfInputFields;
    /// <summary>
    /// The vehicle type is the dropdown value plus one.
    /// </summary>
    public Dropdown tipoDeVehiculo;
    public IdaVueltaSwitch IdaVueltaSwitch;

    [SerializeField]
    private GameObject inputPanel;
    [SerializeField]
    private GameObject resultPanel;
    [SerializeField]
    private GameObject loadingPanel;
    [SerializeField]
    private GameObject advertPopUp;
    [SerializeField]
    private GameObject alertPanel;
    [SerializeField]
    private Text alertTitle;
    [SerializeField]
    private Text alertMessage;
    [SerializeField]
    private Text calculosAvailable;

    //Result texts
    [SerializeField]
    private Text distancia;
    [SerializeField]
    private Text tiempo;
    [SerializeField]
    private Text costoCombustible;
    [SerializeField]
    private Text costoPeajes;
    [SerializeField]
    private Text costoTotal;

    //One button per cost column
    [SerializeField]
    private List<Image> typeOfHourButtons;

    /// <summary>
    /// PlayerPrefs keys that Start reads the two input texts back from.
    /// </summary>
    private const string playerPrefKeyRendimiento = "rendimiento";
    private const string playerPrefKeyCostoCombustible = "costoCombustible";

    void Start()
    {
        //Inputs saved on this device are shown again
        if (PlayerPrefs.HasKey(playerPrefKeyRendimiento))
        {
            GetInputField(TypeOfInput.Rendimiento).InputField.text = PlayerPrefs.GetString(playerPrefKeyRendimiento);
        }
        if (PlayerPrefs.HasKey(playerPrefKeyCostoCombustible))
        {
            GetInputField(TypeOfInput.CostoCombustible).InputField.text = PlayerPrefs.GetString(playerPrefKeyCostoCombustible);
        }
    }

    public TypeOfInputField GetInputField(TypeOfInput typeOfInput)
    {
        // Single throws when a kind has no entry or more than one, so ListOfInputFields must hold
        // each kind exactly once.
        return ListOfInputFields.Where(type => type.TypeOfInput == typeOfInput).Single();
    }

    //Calculate button: a calculation is spent only when one is left
    public void Calcular()
    {
        // With no calculation left, the pop-up is shown and nothing is spent or started.
        if (!ReferenceOf.AdsManager.CheckIfUserHaveCalculationAvailable())
        {
            SetAdvertPopUpVisibility(true);
            return;
        }

        // The order is: spend one calculation, show the loading panel, then start the calculation.
        ReferenceOf.AdsManager.DecreaseCalculosAvailable();
        // false means the loading panel is shown.
        LoadingOff(false);
        ReferenceOf.CalculationManager.StartCalculation();
    }

    public void SpawnAlert(string title, string message, TypeOfAlert typeOfAlert, bool hideAlert, float secondsToHide)
    {
        alertTitle.text = title;
        alertMessage.text = message;
        alertPanel.SetActive(true);
        // An alert always clears the loading panel, so a failed calculation doesn't leave it
        // showing.
        LoadingOff(true);

        if (hideAlert)
        {
            // Each call starts its own timer, and any timer that ends hides the panel, whatever
            // alert is showing at that moment.
            StartCoroutine(HideAlert(secondsToHide));
        }
    }

    IEnumerator HideAlert(float secondsToHide)
    {
        yield return new WaitForSeconds(secondsToHide);
        alertPanel.SetActive(false);
    }

    public void SetNumberOfCalculosAvailable(int numberOfCalculosAvailable)
    {
        calculosAvailable.text = numberOfCalculosAvailable.ToString();
    }

    public void SetAdvertPopUpVisibility(bool isVisible)
    {
        advertPopUp.SetActive(isVisible);
    }

    public void SetResults()
    {
        Resultados resultado = ReferenceOf.CalculationManager.resultado;
        // Treats Distancia as metres and shows kilometres with one decimal.
        distancia.text = (resultado.Distancia / 1000).ToString("0.0") + " km";
        // For a whole number of seconds such as 5400, this gives 5400 / 3600 = 1 h and (5400 %
        // 3600) / 60 = 30 min.
        tiempo.text = resultado.TiempoTrayecto / 3600 + " h " + resultado.TiempoTrayecto % 3600 / 60 + " min";
        costoCombustible.text = "$" + resultado.CostoCombustible;
        costoPeajes.text = "$" + resultado.CostoPeajes;
        costoTotal.text = "$" + resultado.CostoTotal;
    }

    public void ChangeUiToResult()
    {
        inputPanel.SetActive(false);
        resultPanel.SetActive(true);
    }

    public void LoadingOff(bool isOff)
    {
        // The flag is inverted: true hides the panel.
        loadingPanel.SetActive(!isOff);
    }

    public void SetColorOfTypeOfHourButtons(int typeOfCost)
    {
        for (int i = 0; i < typeOfHourButtons.Count; i++)
        {
            // Only the button at index typeOfCost turns yellow; an index out of range leaves all
            // of them white.
            typeOfHourButtons[i].color = i == typeOfCost ? Color.yellow : Color.white;
        }
    }
}
