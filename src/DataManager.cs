/*
 * Fills the four public lists from the JSON text in peajesData during Awake. PopulateObject
 * matches JSON properties to these field names, so a property missing from the file leaves its
 * list null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Tolls, tags and their tariffs (Peajes.json).
    /// </summary>
    [SerializeField]
    private TextAsset peajesData;

    public List<Peaje> ListOfPeajes;
    public List<Tag> ListOfTag;
    public List<PeajeDetalle> ListOfPeajeDetalles;
    public List<TagDetalle> ListOfTagDetalles;

    void Awake()
    {
        JsonConvert.PopulateObject(peajesData.text, this);
    }
}
