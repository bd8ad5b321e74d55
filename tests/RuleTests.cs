/*
 * Checks the rules behind a trip's figures: the backend's route cache, and the alerts for a cached
 * or failed route. It also checks that nothing is calculated once no calculation is left. Toll and
 * tag charges are tested by vehicle type and by distance from the route. The cipher and polyline
 * decoder that route data passes through are checked too. Trips follow straight server routes, so
 * a route's distance from a toll follows from its coordinates alone.
 */
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>The rules the trip calculation rests on.</summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void SecondTripReadsTheRouteFromTheCache()
    {
        string first = TripAcrossAngostura();
        Assert.Contains("Asking Google for the route", log.ToString());
        Assert.Equal(first.Replace("Calculos disponibles: 4", "Calculos disponibles: 3"), TripAcrossAngostura());
        Assert.Contains("Using cache data from server", log.ToString());
        // A trip 90 m west of it, out of the toll's reach, gets its own route.
        Assert.Contains("Peajes: $0", Trip(-33.7953, -70.6799, -33.9953, -70.7799));
    }

    [Fact]
    public async System.Threading.Tasks.Task CachedZeroResultsRouteShowsItsAlert()
    {
        // This is the cache key the app looks up for the trip below, so the app reads this
        // encrypted ZERO_RESULTS response instead of asking for a route.
        var form = new Dictionary<string, string>
        {
            ["query_id"] = "331701332702", ["avoid_tools"] = "1",
            ["query"] = StringCipher.Encrypt("{\"status\":\"ZERO_RESULTS\"}", CarreteraAppInfo.EncryptionPassword),
        };
        (await new HttpClient().PostAsync(url + "/cache/insert", new FormUrlEncodedContent(form))).EnsureSuccessStatusCode();
        string screen = Trip(-33.1, -70.1, -33.2, -70.2);
        Assert.Contains("Mensaje: NO EXISTE UNA RUTA ENTRE EL ORIGEN Y EL DESTINO.", screen);
        Assert.DoesNotContain("CALCULANDO", screen);
        Assert.DoesNotContain("Alerta", Run("wait 4"));
    }

    [Fact]
    public void DirectionsErrorShowsItsAlertAndTheUserCanCalculateAgain()
    {
        // The server parses NaN but rejects it as not finite and answers NOT_FOUND; the next trip
        // must still be calculated normally.
        Assert.Contains("Mensaje: ERROR CALCULANDO LA RUTA", Trip(double.NaN, -70.1, -33.2, -70.2));
        Assert.Contains("Total: $5306", TripAcrossAngostura());
    }

    [Fact]
    public void NoCalculationLeftShowsTheAdvertPopUpAndCalculatesNothing()
    {
        PlayerPrefs.SetInt("CalculationsAvailable", 0);
        PlayerPrefs.Save();
        // With no server to answer, the count is the 0 saved in PlayerPrefs.
        Start("http://127.0.0.1:9");
        string screen = TripAcrossAngostura();
        Assert.Contains("Publicidad: NO QUEDAN", screen);
        Assert.Contains("Calculos disponibles: 0", screen);
        Assert.DoesNotContain("Start calculation", log.ToString());
    }

    [Theory]
    [InlineData(3, "$163")]
    [InlineData(4, "$327")]
    [InlineData(5, "$490")]
    [InlineData(6, "$327")]
    public void VehicleTypeChoosesTheTagCategory(int vehiculo, string tagCost)
    {
        // Through the Costanera Norte PA1 gantry, 2.6 km at 62.9, 125.8 or 188.7 per km.
        string screen = Trip(-33.365, -70.555, -33.465, -70.655, vehiculo);
        // 2.6 km × 62.9 = 163.54, × 125.8 = 327.08 and × 188.7 = 490.62, shown without cents;
        // types 4 and 6 share the middle rate.
        Assert.Contains("Peajes: " + tagCost, screen);
        Assert.Contains("Marcador: Costanera Norte PA1 " + tagCost, screen);
    }

    [Theory]
    [InlineData(-70.727467, -70.729467, true)]   // 40 m from Angostura
    [InlineData(-70.727251, -70.729251, false)]  // 60 m
    public void TollCountsWithinFiftyMetres(double originLng, double destinationLng, bool counted)
    {
        // Each route runs 0.2° south while drifting 0.002° west, so the two cases differ only in
        // how far the route passes from the toll.
        Assert.Equal(counted, Trip(-33.7953, originLng, -33.9953, destinationLng).Contains("Peajes: $3300"));
    }

    [Theory]
    [InlineData(-70.5546, -70.6546, true)]   // about 30 m from Costanera Norte PA1
    [InlineData(-70.5541, -70.6541, false)]  // about 65 m
    public void TagCountsWithinFiftyMetres(double originLng, double destinationLng, bool counted)
    {
        Assert.Equal(counted, Trip(-33.365, originLng, -33.465, destinationLng).Contains("Marcador: Costanera Norte PA1"));
    }

    [Fact]
    public void CipherRoundTripsAndRefusesAWrongPassword()
    {
        string secret = StringCipher.Encrypt("{\"status\":\"OK\"}", "clave");
        Assert.Equal("{\"status\":\"OK\"}", StringCipher.Decrypt(secret, "clave"));
        string wrong;
        try { wrong = StringCipher.Decrypt(secret, "otra"); }
        catch (System.Security.Cryptography.CryptographicException) { wrong = null; }
        // A wrong password may throw or return other text; either way it must not give the plain
        // text back.
        Assert.NotEqual("{\"status\":\"OK\"}", wrong);
    }

    [Fact]
    public void DecoderReadsGooglesSamplePolyline()
    {
        var points = DecodePolyline.DecodePolylinePoints("_p~iF~ps|U_ulLnnqC_mqNvxq`@");
        Assert.Equal(new[] { (38.5, -120.2), (40.7, -120.95), (43.252, -126.453) }, points.ConvertAll(p => (p.Latitude, p.Longitude)));
    }
}
