/*
 * Drives the example scene through each job the app offers, using the SceneTest helpers to send
 * text commands. Each test checks lines of the text screen that Scene.Run returns, or the console
 * output gathered in log. Successive Run calls continue one scene, while Start opens a new one.
 * State therefore carries across steps through the scene, the per-test server or the PlayerPrefs
 * file. Monetization.result chooses the outcome of the next ad.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job the app offers, through the example's scene.</summary>
public class JobTests : SceneTest
{
    [Fact]
    public void CalculateButtonShowsTripCostsMarkersAndRoute()
    {
        // The route spans 0.2° of latitude and 0.1° of longitude, so the server cuts it into 0.2 /
        // 0.0001 = 2000 segments, giving 2001 points. About 24.08 km at 12 km/l and $1000/l gives
        // $2006 of fuel, and adding the $3300 toll gives $5306. At 80 km/h the trip takes 18 min.
        // The counter shows the server's 5 for a new device, less this trip.
        string screen = TripAcrossAngostura();
        foreach (string line in new[] { "Calculos disponibles: 4", "Distancia: 24.1 km", "Tiempo: 0 h 18 min", "Combustible: $2006", "Peajes: $3300", "Total: $5306", "Marcador: Angostura $3300 (-33.8953, -70.7289)", "Ruta: 2001 puntos" })
        {
            Assert.Contains(line, screen);
        }
        Assert.DoesNotContain("Rendimiento", screen);
        Assert.DoesNotContain("CALCULANDO", screen);
    }

    [Fact]
    public void CostColumnChangesTollTotalLabelsAndHourButtons()
    {
        TripAcrossAngostura();
        // Column 2 doubles the toll: $6600 plus the same $2006 of fuel gives $8606.
        string screen = Run("press CalculationManager.UpdateCost 2");
        Assert.Contains("Peajes: $6600\nTotal: $8606", screen);
        Assert.Contains("Horario 2: seleccionado", screen);
        Assert.DoesNotContain("Horario 0: seleccionado", screen);
        Assert.Contains("Marcador: Angostura $6600", screen);
    }

    [Fact]
    public void PlusAndMinusButtonsStepTheInputsAndFallBackToDefaults()
    {
        Assert.Contains("Rendimiento (km/l): 12\nCosto combustible ($/l): 800", Run("press AddRemoveInput.RemoveRendimiento", "press AddRemoveInput.AddCosst"));
        // Run continues the scene left by the line above, so this starts from 12 and 800: two
        // steps up give 14, and one step down gives 790.
        Assert.Contains("Rendimiento (km/l): 14\nCosto combustible ($/l): 790", Run("press AddRemoveInput.AddRendimiento", "press AddRemoveInput.AddRendimiento", "press AddRemoveInput.RemoveCosto"));
        // 1x is not a number, so Add gives 12 rather than stepping from the field's value.
        Assert.Contains("Rendimiento (km/l): 12", Run("rendimiento 1x", "press AddRemoveInput.AddRendimiento"));
        // At 1 and 10 the Remove buttons leave the values where they are.
        Assert.Contains("Rendimiento (km/l): 1\nCosto combustible ($/l): 10", Run("rendimiento 1", "costo 10", "press AddRemoveInput.RemoveRendimiento", "press AddRemoveInput.RemoveCosto"));
    }

    [Fact]
    public void CounterComesFromServerElsePlayerPrefsElseFive()
    {
        Assert.Contains("Calculos disponibles: 5", scene.Run(string.Empty));
        Run("press AdsManager.IncreaseCalculosAvailable 3");
        // A new scene on the same device reads the 8 back from the server.
        Assert.Contains("Calculos disponibles: 8", Start(url));

        string deadServer = "http://127.0.0.1:9";
        // Nothing is expected to answer at this address, so the count falls back to PlayerPrefs
        // or, lacking a value there, to 5.
        Assert.Contains("Calculos disponibles: 5", Start(deadServer));
        PlayerPrefs.SetInt("CalculationsAvailable", 2);
        PlayerPrefs.Save();
        Assert.Contains("Calculos disponibles: 2", Start(deadServer));
        // After quit the file on disk holds 2 − 1 = 1; Reload makes GetInt read that file instead
        // of the values held in memory.
        Run("press AdsManager.DecreaseCalculosAvailable", "quit");
        PlayerPrefs.Reload();
        Assert.Equal(1, PlayerPrefs.GetInt("CalculationsAvailable"));
    }

    [Fact]
    public void RewardedAdAddsFiveWhenFinishedAndOneOtherwiseAndHidesThePopUp()
    {
        Assert.Contains("Publicidad: NO QUEDAN", Run("press UserInterfaceManager.SetAdvertPopUpVisibility true"));
        string screen = Run("press RewardedAdsPlacement.ShowAd");
        // A finished ad adds 5 to the new device's 5; a skipped or failed ad adds 1 each.
        Assert.Contains("Calculos disponibles: 10", screen);
        Assert.DoesNotContain("Publicidad", screen);
        Monetization.result = ShowResult.Skipped;
        Assert.Contains("Calculos disponibles: 11", Run("press RewardedAdsPlacement.ShowAd"));
        Monetization.result = ShowResult.Failed;
        Assert.Contains("Calculos disponibles: 12", Run("press RewardedAdsPlacement.ShowAd"));
    }

    [Fact]
    public void BannerChangesEveryThreeSeconds()
    {
        // The banner is still the first at 2.9 s, the second at 3.1 s and the first again at 6.1
        // s.
        Assert.Contains("Banner: banner-1", Run("wait 2.9"));
        Assert.Contains("Banner: banner-2", Run("wait 0.2"));
        Assert.Contains("Banner: banner-1", Run("wait 3"));
    }

    [Fact]
    public void ThinScreenShowsItsOwnLayout()
    {
        Assert.Contains("Pantalla: normal", scene.Run(string.Empty));
        string screen = Start(url, 700);
        Assert.Contains("Pantalla: angosta", screen);
        Assert.DoesNotContain("Pantalla: normal", screen);
    }

    [Fact]
    public void DebugConsoleShowsTheLastFourteenLinesOnlyWhenDebugging()
    {
        Assert.DoesNotContain("Consola", Run("press DebugPrint.Print hidden"));
        Start(url, isDebug: true);
        string screen = Run(Enumerable.Range(1, 15).Select(i => "press DebugPrint.Print line " + i).ToArray());
        Assert.Contains("Consola: line 2\r\n", screen);
        Assert.Contains("line 15", screen);
        Assert.DoesNotContain("line 1\r\n", screen);
    }

    [Fact]
    public void MapControlsReadClicksAndTakeTheMapTexture()
    {
        Assert.Contains("Mapa: -33.45000, -70.67000", Run("click 540 960"));
        // A quarter of the view to the right is one 256-pixel tile of the 1024-pixel map at zoom 10.
        Assert.Contains("Mapa: -33.45000, -70.31844", Run("click 810 960"));
        Assert.Contains("Mapa: fuera del mapa", Run("click 2000 960"));

        var image = new GameObject("UI Image").AddComponent<Image>();
        image.gameObject.AddComponent<OnlineMaps>();
        image.gameObject.AddComponent<OnlineMapsUIImageControl>();
        var rawImage = new GameObject("UI RawImage").AddComponent<RawImage>();
        rawImage.gameObject.AddComponent<OnlineMaps>();
        rawImage.gameObject.AddComponent<OnlineMapsUIRawImageControl>();
        var ngui = new GameObject("NGUI").AddComponent<OnlineMapsNGUITextureControl>();
        Application.RunUntilIdle();
        Assert.Equal(1024, image.sprite.texture.width);
        Assert.Equal(1024, rawImage.texture.height);
        Assert.False(ngui.GetCoords(new Vector2(1, 1), out _, out _));
    }

    [Fact]
    public void PeajesParserWritesOneInsertPerTag()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "1+O'Higgins+-33.45+-70.66+urbana*2+Lo Prado+-33.46+-70.94+x*");
        Run("sql " + file);
        File.Delete(file);
        // The apostrophe in O'Higgins is doubled inside the SQL literal.
        Assert.Contains("VALUES (NULL, 'O''Higgins', '-33.45', '-70.66', '0', '0', 'urbana');\nINSERT INTO `peaje_tag`", log.ToString());
        Assert.Contains("VALUES (NULL, 'Lo Prado', '-33.46', '-70.94', '0', '0', 'x');\n", log.ToString());
    }

    [Fact]
    public void GeocoderLogsThePlacesFound()
    {
        Run("press TestGeoCoder.RequestGeocoder");
        // Temuco comes after seven other towns in the server's list, so none of those names held
        // the query.
        Assert.Contains("Status Code: 200\n{\"hits\":[{\"name\":\"Temuco\"", log.ToString());
    }

    [Fact]
    public void TestMapApiFindsNearestWaypointStoresBadInputsAndCalculates()
    {
        Run("press TestMapAPI.Tests");
        Assert.Contains("dist:478.99", log.ToString());

        Run("press TestMapAPI.addstring");
        Assert.Contains("Rendimiento (km/l): caca\nCosto combustible ($/l): 16555555", Start(url));

        Assert.Contains("Distancia: 3944.2 km", Run("rendimiento 12", "press TestMapAPI.CALCULAR"));
    }
}
