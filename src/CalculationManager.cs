/*
 * Works out the cost of a drive between the map's chosen origin and destination. It first asks a
 * server cache for a stored route keyed by the coordinates; on a miss it calls the Google
 * Directions API and uploads the encrypted response, and on a hit it decrypts the cached text.
 * From the first route it draws the polyline, keeps the route's bounding box, and picks tolls and
 * tags inside that box that lie within 50 metres of a decoded step point. It then prices those
 * items, adds fuel cost, and hands the totals to the UI. The run starts with StartCalculation,
 * whose server callback starts the coroutine; UpdateCost relies on a finished run, since it reads
 * resultado and listOfPeajesCurrentTrip.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CalculationManager : MonoBehaviour
{
    public ReferenceManager ReferenceOf;
    public Resultados resultado;

    //Lists
    private List<Peaje> listOfPeajesToCheck;
    private List<Tag> listOfTagsToCheck;
    private List<Peaje> listOfPeajesCurrentTrip;

    //Url
    //character for the URL
    private const char commaChar = ',';
    //bounding box coordinates corners for tolls and tags
    private LatLng northEastBoundingBox;
    private LatLng southWestBoundingBox;
    //Tag upper and bottom limit
    private LatLng tagNorthEastBoundingBoxCoordinate;
    private LatLng tagSouthWestBoundingBoxCoordinate;

    //GoogleResult list of data
    private List<string> listOfRouteEncryptedWaypoints;
    private List<LatLng> listOfRouteDecryptedWaypoints;

    //values
    private const double maximumTollMetersDistance = 50;
    /// <summary>
    /// Tags must lie within 50 metres of a decoded waypoint, as tolls do.
    /// </summary>
    private const double maximumTagMetersDistance = 50;
    /// <summary>
    /// A float literal widened to double, so the value is about 0.0010000000475 rather than exactly
    /// 0.001; it is the degree-based prefilter for both tolls and tags before the metre check.
    /// </summary>
    private double maximumTollCoordinateDistance = 0.001f;

    /// <summary>
    /// One-based vehicle type, set each run as the dropdown index plus one, and used to pick the
    /// toll price row.
    /// </summary>
    private int tipoDeVehiculo = 1;
    /// <summary>
    /// Tag tariff category derived from tipoDeVehiculo by SetTipoVehiculoTag.
    /// </summary>
    private int tipoVehiculoTag = 1;

    //Api link
    private bool useGoogleApi = true;
    /// <summary>
    /// Holds the encrypted cache payload from the server; the coroutine replaces it with the
    /// decrypted JSON.
    /// </summary>
    private string cachedGoogle = string.Empty;

    //Google links
    private const string googleDirectionApi = "https://maps.googleapis.com/maps/api/directions/json";
    private const string googleAddOrigin = "?origin=";
    private const string googleAddDestination = "&destination=";
    private const string googleAddWaypoint = "&waypoints=via:";
    private const string googleAddAvoidTollsAndKey = "&avoid=tolls&key=";
    private const string googleAddKeyApi = "&key=";

    /// <summary>
    /// Raw Google JSON, overwritten with its encrypted form just before it is uploaded to the
    /// cache.
    /// </summary>
    private string googleQuery = string.Empty;
    private double distanceOriginDestination;
    private int routeTime;

    /// <summary>
    /// Index into each Peaje.Valor used for markers and SetResults; UpdateCost's parameter of the
    /// same name shadows it, so UpdateCost does not change this field.
    /// </summary>
    private int typeOfCost;

    private void Start()
    {
        tagNorthEastBoundingBoxCoordinate = new LatLng(-33.339084, -70.559320);
        tagSouthWestBoundingBoxCoordinate = new LatLng(-33.546227, -70.794546);
    }

    //Calculation of the route and tolls
    public void StartCalculation()
    {
        UnityEngine.Debug.Log("Carretera :: Start calculation");
        // The same id is sent as both query_id and crc_content, so the cache lookup and the later
        // insert match on the same key.
        var queryId = getQueryId(MapManager.OriginCoordinates, MapManager.DestinationCoordinates);
        UnityEngine.Debug.Log("Carretera :: Query ID:" + queryId);
        WWWForm queryToServer = new WWWForm();
        queryToServer.AddField("query_id", queryId);
        queryToServer.AddField("avoid_tools", "1");
        queryToServer.AddField("crc_content", queryId);
        ReferenceOf.NetworkManager.SendDataServer(queryToServer, ReferenceOf.NetworkManager.ServerUrlCacheSelect, queryId, InitialCalculationCallback);
    }
    public void InitialCalculationCallback(string response)
    {
        UnityEngine.Debug.Log("Carretera :: InitialCalculationCallback response: " + response);
        // An empty reply is a cache miss. A null reply is not equal to string.Empty, so it takes
        // the cache branch.
        if (response == string.Empty)
        {
            useGoogleApi = true;
        }
        else
        {
            cachedGoogle = response;
            useGoogleApi = false;
        }

        // A coroutine is needed because the route request is awaited and the toll and tag loops
        // yield between items.
        StartCoroutine(InitialCalculationCallbackCoroutine());
    }
    public IEnumerator InitialCalculationCallbackCoroutine()
    {
        UnityEngine.Debug.Log("Carretera :: Start calculation coroutine");
        string originLat = MapManager.OriginCoordinates.Latitude.ToString();
        string originLon = MapManager.OriginCoordinates.Longitude.ToString();

        string destinationLat = MapManager.DestinationCoordinates.Latitude.ToString();
        string destinationLon = MapManager.DestinationCoordinates.Longitude.ToString();

        string routeWaypoints = String.Empty;
        int routeDistance = -1;
        // -1 marks route time and distance as unknown until the response fills them, and the
        // validation below checks for it.
        routeTime = -1;

        LatLng northeastboundingbox = null;
        LatLng southwestboundingbox = null;

        // Fresh lists each run keep tolls, tags and waypoints from a previous trip out of this
        // one.
        listOfPeajesToCheck = new List<Peaje>();
        listOfTagsToCheck = new List<Tag>();
        listOfPeajesCurrentTrip = new List<Peaje>();
        listOfRouteEncryptedWaypoints = new List<string>();
        listOfRouteDecryptedWaypoints = new List<LatLng>();

        // Dropdown index 0 becomes vehicle type 1; the tag category must be derived after this
        // assignment.
        tipoDeVehiculo = ReferenceOf.UserInterfaceManager.tipoDeVehiculo.value + 1;
        SetTipoVehiculoTag();

        //Reset the List<Marker> from the other trip
        ReferenceOf.MarkerController.InitializeTollMarker();
        ReferenceOf.RouteController.RemoveRoute();

        RouteJson routeJson;

        if (useGoogleApi)
        {
            UnityEngine.Debug.Log("Carretera :: Asking Google for the route");
            string googleMapsUrlCalculation = googleDirectionApi + googleAddOrigin + originLat + commaChar + originLon + googleAddDestination + destinationLat + commaChar + destinationLon;
            string url = googleMapsUrlCalculation + googleAddKeyApi + CarreteraAppInfo.ApiKey;

            using (WWW www = new WWW(url))
            {
                yield return www;

                // On a transport error the user sees an alert and the run stops before any
                // parsing.
                if (!String.IsNullOrEmpty(www.error))
                {
                    ReferenceOf.UserInterfaceManager.SpawnAlert("ERROR", "ERROR CALCULANDO. PORFAVOR INTENTA NUEVAMENTE", TypeOfAlert.Error, true, 4f);
                    yield break;
                }
                googleQuery = www.text;
                routeJson = JsonConvert.DeserializeObject<RouteJson>(googleQuery);
            }
        }
        else
        {
            UnityEngine.Debug.Log("Carretera :: Using cache data from server");
            // The cache holds text encrypted with the same password used before upload below, so
            // decryption restores the original Google JSON.
            cachedGoogle = StringCipher.Decrypt(cachedGoogle, CarreteraAppInfo.EncryptionPassword);
            routeJson = JsonConvert.DeserializeObject<RouteJson>(cachedGoogle);
        }

        UnityEngine.Debug.Log("Carretera :: Query received");

        // Only "OK" yields a route; "ZERO_RESULTS" gets its own message, and any other status a
        // generic error.
        if (routeJson.status == "OK")
        {
            if (useGoogleApi)
            {
                UnityEngine.Debug.Log("Carretera :: Inserting query to server");
                // Recomputed from the unchanged coordinates, so it equals the id used for the
                // earlier cache lookup.
                var queryId = getQueryId(MapManager.OriginCoordinates, MapManager.DestinationCoordinates);

                googleQuery = StringCipher.Encrypt(googleQuery, CarreteraAppInfo.EncryptionPassword);
                WWWForm queryToServer = new WWWForm();
                queryToServer.AddField("query_id", queryId);
                queryToServer.AddField("avoid_tools", "1");
                queryToServer.AddField("query", googleQuery);
                queryToServer.AddField("crc_content", queryId);
                // No callback is passed, so the outcome of the cache insert is not checked.
                ReferenceOf.NetworkManager.SendDataServer(queryToServer, ReferenceOf.NetworkManager.ServerUrlCacheInsert, queryId, null);
            }

            // Only the first route and its first leg are read; the overview polyline is used for
            // drawing, while per-step polylines feed toll matching.
            routeWaypoints = routeJson.routes.FirstOrDefault().overview_polyline.points;
            routeDistance = routeJson.routes.FirstOrDefault().legs.FirstOrDefault().distance.value;
            routeTime = routeJson.routes.FirstOrDefault().legs.FirstOrDefault().duration.value;
            northeastboundingbox = new LatLng(routeJson.routes.FirstOrDefault().bounds.northeast.lat, routeJson.routes.FirstOrDefault().bounds.northeast.lng);
            southwestboundingbox = new LatLng(routeJson.routes.FirstOrDefault().bounds.southwest.lat, routeJson.routes.FirstOrDefault().bounds.southwest.lng);

            // Each step's encoded polyline is kept so the matching works on the step points rather
            // than the coarser overview line.
            int numberOfWaypoints = routeJson.routes.FirstOrDefault().legs.FirstOrDefault().steps.Count();
            UnityEngine.Debug.Log("Carretera :: Getting the waypoints for the calculation of tolls");
            for (int i = 0; i < numberOfWaypoints; i++)
            {
                listOfRouteEncryptedWaypoints.Add(routeJson.routes.FirstOrDefault().legs.FirstOrDefault().steps[i].polyline.points);
            }

            UnityEngine.Debug.Log("Carretera :: Validating values from Google query");
            //Validate Value
            if (routeWaypoints == String.Empty || routeDistance == -1 || northeastboundingbox == null || southwestboundingbox == null || routeTime == -1)
            {
                UnityEngine.Debug.LogError("ERROR - Couldn't get the details needed - TRY AGAIN");
                ReferenceOf.UserInterfaceManager.SpawnAlert("ERROR", "NO SE PUDO DETERMINAR EL ORIGEN O DESTINO. PORFAVOR INTENTA NUEVAMENTE", TypeOfAlert.Error, true, 4f);
                yield break;
            }

            //Draw the route
            ReferenceOf.RouteController.SetRouteOnMap(routeWaypoints);

            //Assing the values
            distanceOriginDestination = routeDistance;
            // These fields are what CheckIfObjectIsOnBoundingBox reads, so they must be set before
            // the filtering loops below.
            northEastBoundingBox = northeastboundingbox;
            southWestBoundingBox = southwestboundingbox;
        }
        else if (routeJson.status == "ZERO_RESULTS")
        {
            ReferenceOf.UserInterfaceManager.SpawnAlert("ERROR", "NO EXISTE UNA RUTA ENTRE EL ORIGEN Y EL DESTINO.", TypeOfAlert.Error, true, 4f);
            yield break;
        }
        else
        {
            UnityEngine.Debug.LogError("ERROR - STATUS ERROR TRY AGAIN");
            ReferenceOf.UserInterfaceManager.SpawnAlert("ERROR", "ERROR CALCULANDO LA RUTA. PORFAVOR INTENTA NUEVAMENTE", TypeOfAlert.Error, true, 4f);
            yield break;
        }

        UnityEngine.Debug.Log("Carretera :: Calculating tolls inside the bounding box");
        //Add to the list of toll that are inside the bounding box
        foreach (Peaje peaje in ReferenceOf.DataManager.ListOfPeajes)
        {
            // The box test cheaply narrows the full toll list before the per-waypoint distance
            // checks.
            if (CheckIfObjectIsOnBoundingBox(peaje.Coordinate))
            {
                listOfPeajesToCheck.Add(peaje);
            }
        }

        UnityEngine.Debug.Log("Carretera :: Calculating TAGS inside the bounding box");
        //Add to the list of tag that are inside the bounding box of the route
        foreach (Tag tag in ReferenceOf.DataManager.ListOfTag)
        {
            if (CheckIfObjectIsOnBoundingBox(tag.Coordinate))
            {
                listOfTagsToCheck.Add(tag);
            }
        }

        UnityEngine.Debug.Log("Carretera :: Decoding waypoints");
        //Decode waypoints
        foreach (string waypoints in listOfRouteEncryptedWaypoints)
        {
            // Points from all steps are concatenated in route order into one list.
            listOfRouteDecryptedWaypoints.AddRange(DecodePolyline.DecodePolylinePoints(waypoints));
        }

        UnityEngine.Debug.Log("Carretera :: Getting tolls in the way");
        foreach (Peaje peaje in listOfPeajesToCheck)
        {
            foreach (LatLng waypoints in listOfRouteDecryptedWaypoints)
            {
                //Decide if the close whit +- 0.001 if is too close, calculate the distance
                if (Math.Abs(waypoints.Latitude - peaje.Coordinate.Latitude) <= maximumTollCoordinateDistance || Math.Abs(waypoints.Longitude - peaje.Coordinate.Longitude) <= maximumTollCoordinateDistance)
                {
                    if (waypoints.DistanceTo(peaje.Coordinate) < maximumTollMetersDistance)
                    {
                        // Price row for this toll and vehicle type; SingleOrDefault throws if
                        // several rows match, and .Valor throws if none does. The false flag marks
                        // a toll, not a tag.
                        listOfPeajesCurrentTrip.Add(new Peaje(peaje.Nombre,
                            ReferenceOf.DataManager.ListOfPeajeDetalles.Where(id => id.IdPeaje == peaje.IdPeaje).
                                Where(type => type.TipoVehiculo == tipoDeVehiculo).SingleOrDefault().Valor,
                                peaje.Coordinate, false));
                        // Stops at the first close waypoint so each toll is added at most once per
                        // trip.
                        break;
                    }
                }
            }
            // Yielding after each toll spreads the nested loop over frames.
            yield return null;
        }

        UnityEngine.Debug.Log("Carretera :: Getting TAGS in the way");
        foreach (Tag tag in listOfTagsToCheck)
        {
            foreach (LatLng waypoints in listOfRouteDecryptedWaypoints)
            {
                //Decide if the close whit +- 0.001 if is too close, calculate the distance
                if (Math.Abs(waypoints.Latitude - tag.Coordinate.Latitude) <= maximumTollCoordinateDistance || Math.Abs(waypoints.Longitude - tag.Coordinate.Longitude) <= maximumTollCoordinateDistance)
                {
                    if (waypoints.DistanceTo(tag.Coordinate) < maximumTagMetersDistance)
                    {
                        // Tags are priced by distance through GetTagCost and flagged true so they
                        // can be told apart from tolls.
                        listOfPeajesCurrentTrip.Add(new Peaje(tag.Nombre, GetTagCost(tag), tag.Coordinate, true));
                        break;
                    }
                }
            }
            yield return null;
        }

        UnityEngine.Debug.Log("Carretera :: Creating tolls and tags markers in the map");
        // Waits for marker creation to finish before results are shown.
        yield return ReferenceOf.MarkerController.CreateTollMarker(listOfPeajesCurrentTrip, typeOfCost);

        UnityEngine.Debug.Log("Carretera :: Setting the results on the result screen");
        SetResults();
        yield return null;

        UnityEngine.Debug.Log("Carretera :: Change to the result screen");
        ReferenceOf.UserInterfaceManager.ChangeUiToResult();
        // The result screen always opens with the round-trip switch off.
        ReferenceOf.UserInterfaceManager.IdaVueltaSwitch.SwitchOff();
        yield return null;
    }
    private void SetResults()
    {
        int costoTotalPeajes = 0;
        foreach (Peaje peaje in listOfPeajesCurrentTrip)
        {
            // Sums the price for the current cost index; each Valor must have an entry at that
            // index.
            costoTotalPeajes += peaje.Valor[typeOfCost];
        }

        // Fuel cost is kilometres divided by entered efficiency, times entered fuel price,
        // truncated to int. Example: 120000 m → 120 km; 120 / 12 × 1000 = 10000. Non-numeric input
        // makes double.Parse throw.
        int costoTotalCombustible = (int)((MeterToKilometers(distanceOriginDestination) / (double.Parse(ReferenceOf.UserInterfaceManager.GetInputField(TypeOfInput.Rendimiento).InputField.text))) * (double.Parse(ReferenceOf.UserInterfaceManager.GetInputField(TypeOfInput.CostoCombustible).InputField.text)));
        int costoTotal = costoTotalCombustible + costoTotalPeajes;

        resultado = new Resultados(distanceOriginDestination, costoTotalCombustible, costoTotalPeajes, costoTotal, routeTime);

        ReferenceOf.UserInterfaceManager.SetResults();
        ReferenceOf.UserInterfaceManager.LoadingOff(true);

    }
    /// <summary>
    /// Only tolls change with the cost type; the fuel cost from the last SetResults is reused.
    /// </summary>
    public void UpdateCost(int typeOfCost)
    {
        //Reload the labels from the toll
        int costoTotalPeajes = 0;
        foreach (Peaje peaje in listOfPeajesCurrentTrip)
        {
            costoTotalPeajes += peaje.Valor[typeOfCost];
        }

        ReferenceOf.MarkerController.UpdateLabelTollMarker(typeOfCost);
        resultado.CostoPeajes = costoTotalPeajes;
        resultado.CostoTotal = resultado.CostoCombustible + costoTotalPeajes;
        ReferenceOf.UserInterfaceManager.SetColorOfTypeOfHourButtons(typeOfCost);
        ReferenceOf.UserInterfaceManager.SetResults();
    }

    //Method that allow me to get the id of a query to save it on the server
    private string getQueryId(LatLng origin, LatLng destination)
    {
        //Remove the.
        string originLattitudeWithoutDot = Regex.Replace(origin.Latitude.ToString(), "[^0-9]", string.Empty);
        string originLongitudeWithoutDot = Regex.Replace(origin.Longitude.ToString(), "[^0-9]", string.Empty);

        string destinationLattitudeWithoutDot = Regex.Replace(destination.Latitude.ToString(), "[^0-9]", string.Empty);
        string destinationLongitudeWithoutDot = Regex.Replace(destination.Longitude.ToString(), "[^0-9]", string.Empty);

        //All the digits, so that only the same origin and destination share a cached route
        return originLattitudeWithoutDot + originLongitudeWithoutDot + destinationLattitudeWithoutDot + destinationLongitudeWithoutDot;
    }
    private double MeterToKilometers(double value)
    {
        return value / 1000.0;
    }
    /// <summary>
    /// Strict comparisons, so a point exactly on the box edge counts as outside.
    /// </summary>
    private bool CheckIfObjectIsOnBoundingBox(LatLng coordinate)
    {
        //Check for toll
        if (northEastBoundingBox.Latitude > coordinate.Latitude
            && southWestBoundingBox.Latitude < coordinate.Latitude
            && northEastBoundingBox.Longitude > coordinate.Longitude
            && southWestBoundingBox.Longitude < coordinate.Longitude)
        {
            return true;
        }
        return false;
    }
    private int[] GetTagCost(Tag tag)
    {
        // Each entry is tag kilometres times the per-kilometre rate for one of three cost indexes,
        // truncated to int. Example: 5.2 km × 30 = 156. The same rate row is looked up for each
        // entry.
        int[] listValue = new int[]
        {
            (int)(tag.Kilometros * ReferenceOf.DataManager.ListOfTagDetalles.Where(tipo => tipo.Categoria == tipoVehiculoTag && tipo.TipoTag == tag.TipoTag).SingleOrDefault().Costo[0]),
            (int)(tag.Kilometros * ReferenceOf.DataManager.ListOfTagDetalles.Where(tipo => tipo.Categoria == tipoVehiculoTag && tipo.TipoTag == tag.TipoTag).SingleOrDefault().Costo[1]),
            (int)(tag.Kilometros * ReferenceOf.DataManager.ListOfTagDetalles.Where(tipo => tipo.Categoria == tipoVehiculoTag && tipo.TipoTag == tag.TipoTag).SingleOrDefault().Costo[2])
        };
        return listValue;
    }
    /// <summary>
    /// Maps vehicle types 1–3 to category 1, 4 and 6 to category 2, and every other value, such as
    /// 5 or 7, to category 3.
    /// </summary>
    private void SetTipoVehiculoTag()
    {
        if (tipoDeVehiculo == 1 || tipoDeVehiculo == 2 || tipoDeVehiculo == 3)
        {
            tipoVehiculoTag = 1;
        }
        else if (tipoDeVehiculo == 4 || tipoDeVehiculo == 6)
        {
            tipoVehiculoTag = 2;
        }
        else
        {
            tipoVehiculoTag = 3;
        }
    }
}

/// <summary>
/// Holds one trip's results: distance in metres and time in seconds as given by the Directions
/// response, and costs as ints. UpdateCost changes the toll and total costs in place.
/// </summary>
public class Resultados
{
    public double Distancia;
    public int CostoCombustible;
    public int CostoPeajes;
    public int CostoTotal;
    public int TiempoTrayecto;

    public Resultados(double distancia, int costoCombustible, int costoPeajes, int costoTotal, int tiempoTrayecto)
    {
        this.Distancia = distancia;
        this.CostoCombustible = costoCombustible;
        this.CostoPeajes = costoPeajes;
        this.CostoTotal = costoTotal;
        this.TiempoTrayecto = tiempoTrayecto;
    }
}

/// <summary>
/// Links a map marker to the toll or tag it shows.
/// </summary>
public class PeajeMapMarker
{
    public OnlineMapsMarker MapMarker;
    public Peaje Peaje;
}
