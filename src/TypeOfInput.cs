/*
 * Declares the input and alert kinds, and the serializable pair that lets UserInterfaceManager
 * find an input field by its kind.
 */
using System;
using UnityEngine.UI;

public enum TypeOfInput
{
    Rendimiento,
    CostoCombustible
}

public enum TypeOfAlert
{
    Error
}

[Serializable]
public class TypeOfInputField
{
    public TypeOfInput TypeOfInput;
    public InputField InputField;
}
