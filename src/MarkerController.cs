/*
 * Keeps the toll markers shown on the map. CreateTollMarker adds one marker per toll and remembers
 * each marker with its toll. UpdateLabelTollMarker uses those pairs to relabel the markers for
 * another cost column. InitializeTollMarker takes every remembered marker off the map and forgets
 * them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarkerController : MonoBehaviour
{
    [SerializeField]
    private OnlineMaps map;

    private List<PeajeMapMarker> listOfPeajeMapMarker = new List<PeajeMapMarker>();

    //Removes the markers of the last trip
    public void InitializeTollMarker()
    {
        foreach (PeajeMapMarker peajeMapMarker in listOfPeajeMapMarker)
        {
            map.markers.Remove(peajeMapMarker.MapMarker);
        }
        listOfPeajeMapMarker.Clear();
    }

    public IEnumerator CreateTollMarker(List<Peaje> listOfPeajes, int typeOfCost)
    {
        foreach (Peaje peaje in listOfPeajes)
        {
            OnlineMapsMarker marker = new OnlineMapsMarker
            {
                latitude = peaje.Coordinate.Latitude,
                longitude = peaje.Coordinate.Longitude,
                label = GetLabel(peaje, typeOfCost)
            };
            map.markers.Add(marker);
            listOfPeajeMapMarker.Add(new PeajeMapMarker { MapMarker = marker, Peaje = peaje });
            // Adds one marker per frame, so the method only does its work when it runs as a
            // coroutine.
            yield return null;
        }
    }

    public void UpdateLabelTollMarker(int typeOfCost)
    {
        foreach (PeajeMapMarker peajeMapMarker in listOfPeajeMapMarker)
        {
            peajeMapMarker.MapMarker.label = GetLabel(peajeMapMarker.Peaje, typeOfCost);
        }
    }

    private string GetLabel(Peaje peaje, int typeOfCost)
    {
        // typeOfCost indexes the toll's Valor array, so it must lie within that array or this
        // throws; a label reads the name, " $" and the price.
        return peaje.Nombre + " $" + peaje.Valor[typeOfCost];
    }
}
