/*
 * Fetches a driving route between two coordinate strings, decodes each step's polyline into
 * points, and logs the route point nearest a fixed coordinate. It also logs the midpoint between
 * that point and the one found on the previous run. Tests starts the coroutine, and previousSmall
 * carries the last nearest point from one run to the next. The other public methods write fixed
 * preference values, or set MapManager's origin and destination before starting a
 * CalculationManager calculation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public class TestMapAPI : MonoBehaviour
{
    /// <summary>
    /// Together with peaje_long, this is the fixed coordinate that every decoded route point is
    /// measured against.
    /// </summary>
    public double peaje_lat;
    
    public double peaje_long;

    private String url1;
    private String url2;

    public bool invert;
    /// <summary>
    /// Holds the invert value from the last swap, so origin and destination swap once per toggle
    /// and not on every run.
    /// </summary>
    private bool lastInverted;
    private string urlPart1 = "https://maps.googleapis.com/maps/api/distancematrix/json?units=metric&origins=";
    private string urlPart2 = "&destinations=";
    private string urlPart3 = "&key=";
    public string mapKey = "YOUR_API_KEY";
    public string origin = "-33.043404, -71.605540";
    public string destination1 = "-36.806412, -73.024246";

    /// <summary>
    /// Starts at (0, 0), so the first run's HALF value is simply half of the nearest point's
    /// coordinates.
    /// </summary>
    private LatLng previousSmall = new LatLng(0, 0);
    // Start is called before the first frame update
    void Start()
    {
    }

    public void addstring()
    {
        // Writes two fixed string values, and Save then flushes them to storage right away.
        PlayerPrefs.SetString("rendimiento","caca");
        
        PlayerPrefs.SetString("costoCombustible", "16555555");
        
        PlayerPrefs.Save();
    }

    
    public void Tests()
    {
        StartCoroutine(starttest());
    }

    IEnumerator starttest()
    {
        // For example, if invert changes from false to true, the strings swap, and a later run
        // with invert still true keeps that order.
        if (lastInverted != invert)
        {
            lastInverted = invert;
            string temp = origin;
            origin = destination1;
            destination1 = temp;
        }
        
        
        url1 = "https://maps.googleapis.com/maps/api/directions/json?origin="+origin+"&destination="+destination1+"&key="+mapKey;
            yield return null;

            List<string> listOfRouteEncryptedWaypoints = new List<string>();

            using (WWW www = new WWW(url1))
            {
                yield return www;

                RouteJson routeJson = JsonConvert.DeserializeObject<RouteJson>(www.text);
                
                // Reads only the first route's first leg, and each of its steps adds one encoded
                // polyline.
                int numberOfRouteWaypoints = routeJson.routes.FirstOrDefault().legs.FirstOrDefault().steps.Count();

                for (int i = 0; i < numberOfRouteWaypoints; i++)
                {
                    listOfRouteEncryptedWaypoints.Add(routeJson.routes.FirstOrDefault().legs.FirstOrDefault().steps[i].polyline.points);
                }
            }
            
            
            List<LatLng> listOfRouteDecryptedWaypoints = new List<LatLng>();
            
            foreach (var encryptedWaypoint in listOfRouteEncryptedWaypoints)
            {
                // Points are appended in step order, so the list follows the route from start to
                // end.
                listOfRouteDecryptedWaypoints.AddRange(DecodePolyline.DecodePolylinePoints(encryptedWaypoint));
            }

            string waypointsText = string.Empty;

            foreach (var decryptedWaypoint in listOfRouteDecryptedWaypoints)
            {
                waypointsText += (decryptedWaypoint.Latitude + ", " + decryptedWaypoint.Longitude + " //");
            }
            
        

        var maximumTollDistance = 0.001f;

        // The search starts at 10000 metres, so a route with no waypoints logs 10000 and the point (0, 0).
        var theSmallest = 10000d;
        var small = new LatLng(0, 0);
        foreach (var decryptedWaypoint in listOfRouteDecryptedWaypoints)
        {

            var distance = decryptedWaypoint.DistanceTo(new LatLng(peaje_lat, peaje_long));
            // The strict comparison means that on a tie, the earlier point along the route is
            // kept.
            if (distance < theSmallest)
            {
                theSmallest = distance;
                small = decryptedWaypoint;
            }
        
        }

        Debug.Log("dist:" + theSmallest +"////" + small.Latitude + "," + small.Longitude +
                  "/ HALF: " + ((previousSmall.Latitude + small.Latitude) / 2) + "," +
                  ((previousSmall.Longitude + small.Longitude) / 2));
        previousSmall = small;
    }

    
    
    /// <summary>
    /// The choice goes by character count: "1500" gives 1.5, rounded to 2, while "90" gives 0.09,
    /// rounded to one decimal as 0.1.
    /// </summary>
    private double MeterToKilometers(String value)
    {

        if (value.Length >= 3)
        {
            return Math.Round(float.Parse(value) / 1000);
        }

        return Math.Round(float.Parse(value) / 1000, 1);
    }

    private bool CheckIfObjectIsOnBoundingBox(double latitud, double longitud, LatLng northEastBoundingBox,
        LatLng southWestBoundingBox)
    {
        // The comparisons are strict, so a point lying exactly on an edge counts as outside the
        // box.
        if (northEastBoundingBox.Latitude > latitud &&
            southWestBoundingBox.Latitude < latitud &&
            northEastBoundingBox.Longitude > longitud &&
            southWestBoundingBox.Longitude < longitud)
        {
            return true;
        }

        return false;
    }
    
    public void CALCULAR()
    {
        Debug.Log("CALCULATE ROUTE");
        MapManager.OriginCoordinates = new LatLng(-18.316705, -70.311611);
        MapManager.DestinationCoordinates = new LatLng(-53.784467, -70.975931);
        // Starts the calculation on the first CalculationManager found in the scene, after the two
        // static coordinates are set.
        FindObjectOfType<CalculationManager>().StartCalculation();
    }

}
