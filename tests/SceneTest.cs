/*
 * Gives each test a fresh server on a free port, a new device identifier, its own PlayerPrefs file
 * and a scene started against that server. Everything written to the console is collected in log.
 * Run feeds commands to the current scene and returns the screen after the last one; Start
 * replaces the scene, as a restart would. Tests run one at a time because they set shared statics
 * such as Console.Out and PlayerPrefs.path.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.Monetization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own stub server, device, PlayerPrefs file and scene, built as the example builds it.</summary>
public abstract class SceneTest : IDisposable
{
    static readonly TextWriter stdout = Console.Out;
    protected readonly WebApplication server = StubServer.Create("http://127.0.0.1:0");
    protected readonly StringWriter log = new StringWriter();
    protected readonly string url;
    protected Scene scene;

    protected SceneTest()
    {
        // Port 0 lets the system choose a free port, so url can only be read once the server has
        // started.
        server.StartAsync().Wait();
        url = server.Urls.First();
        Environment.SetEnvironmentVariable("STUBS_URL", url);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString();
        Monetization.result = ShowResult.Finished;
        // Debug.Log writes to the console, so the app's output lands in log until Dispose restores
        // the original writer.
        Console.SetOut(log);
        Start(url);
    }

    protected string Start(string serverUrl, int width = 1080, bool isDebug = false)
    {
        scene = new Scene(serverUrl, width, 1920, isDebug);
        return scene.Run(string.Empty);
    }

    protected string Run(params string[] commands) => commands.Select(scene.Run).ToList().Last();

    /// <summary>A car trip with rendimiento 12 and costo 1000 along a straight route.</summary>
    protected string Trip(double originLat, double originLng, double destinationLat, double destinationLng, int vehiculo = 1) =>
        Run("rendimiento 12", "costo 1000", "vehiculo " + vehiculo, $"origen {originLat} {originLng}", $"destino {destinationLat} {destinationLng}", "press UserInterfaceManager.Calcular");

    /// <summary>Through the Angostura toll (-33.8953, -70.7289), 24.1 km.</summary>
    protected string TripAcrossAngostura() => Trip(-33.7953, -70.6789, -33.9953, -70.7789);

    public void Dispose()
    {
        Console.SetOut(stdout);
        server.StopAsync().Wait();
        File.Delete(PlayerPrefs.path);
    }
}
