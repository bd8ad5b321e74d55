/*
 * Provides plus and minus buttons for two integer input fields, Rendimiento and CostoCombustible,
 * which Awake looks up by their TypeOfInput in the interface manager's list. Each button reads the
 * field's text and resets empty or non-integer text to a default ("12" or "800"). Otherwise it
 * moves the value by a fixed step, 1 for rendimiento and 10 for costo.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AddRemoveInput : MonoBehaviour
{
    [SerializeField]
    private ReferenceManager referenceOf;

    private InputField rendimiento;
    private InputField costo;

    private int isNumber;

    private string defaultCosto = "800";
    private string defaultRendimiento = "12";

    private int valueToModifyRendimiento = 1;
    private int valueToModifyCosto = 10;

    void Awake()
    {
        // Single throws unless the list holds exactly one field of each type, so both inputs must
        // be configured once.
        rendimiento = referenceOf.UserInterfaceManager.ListOfInputFields.Where(type => type.TypeOfInput == TypeOfInput.Rendimiento).Single().InputField;
        costo = referenceOf.UserInterfaceManager.ListOfInputFields.Where(type => type.TypeOfInput == TypeOfInput.CostoCombustible).Single().InputField;
    }

    bool IsValid(string value)
    {
        // isNumber only absorbs the TryParse result; callers parse the text again themselves.
        return !string.IsNullOrEmpty(value) && int.TryParse(value, out isNumber);
    }

    public void AddRendimiento()
    {
        if (!IsValid(rendimiento.text))
        {
            rendimiento.text = defaultRendimiento;
        }
        else
        {
            rendimiento.text = (int.Parse(rendimiento.text) + valueToModifyRendimiento).ToString();
        }
    }

    public void RemoveRendimiento()
    {
        if (!IsValid(rendimiento.text))
        {
            rendimiento.text = defaultRendimiento;
        }
        else
        {
            // A decrease that would reach zero or below is skipped. For example, 2 becomes 1, then
            // 1 stays 1.
            if (int.Parse(rendimiento.text) <= valueToModifyRendimiento)
            {
                return;
            }

            rendimiento.text = (int.Parse(rendimiento.text) - valueToModifyRendimiento).ToString();
        }
    }

    public void AddCosst()
    {
        if (!IsValid(costo.text))
        {
            costo.text = defaultCosto;
        }
        else
        {
            costo.text = (int.Parse(costo.text) + valueToModifyCosto).ToString();
        }
    }

    public void RemoveCosto()
    {
        if (!IsValid(costo.text))
        {
            costo.text = defaultCosto;
        }
        else
        {
            // With step 10, 15 becomes 5, and 5 then stays because 5 <= 10.
            if (int.Parse(costo.text) <= valueToModifyCosto)
            {
                return;
            }

            costo.text = (int.Parse(costo.text) - valueToModifyCosto).ToString();
        }
    }
}
