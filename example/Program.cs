// The Unity host's part: builds the scene in code as the editor would, runs frames, and turns typed
// commands into button presses. Start the stub server first (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// Commands that Run understands. Run returns this text without running any frame when the
    /// first word is none of them, or when press has no argument.
    /// </summary>
    public const string Help = "press Type.Method [arg] | rendimiento N | costo N | vehiculo 1-7 | origen LAT LNG | destino LAT LNG | click X Y | wait SECONDS | sql FILE | quit";

    /// <summary>
    /// Every component made by Add, in creation order: press takes the first one of a type name
    /// from here, and Describe prints the screen in this order.
    /// </summary>
    readonly List<Component> components = new List<Component>();
    readonly OnlineMaps map;
    readonly InputField rendimiento, costo;
    readonly Dropdown vehiculo;
    readonly Image banner;

    /// <summary>
    /// Builds the hierarchy top-down: panels under the canvas, each widget under its panel, then
    /// the managers. Whether a widget is listed later depends on its panel's active flag, so the
    /// flags passed to Panel set the first screen: inputs shown, and results, loading, alert and ad
    /// pop-up hidden.
    /// </summary>
    public Scene(string serverUrl, int screenWidth = 1080, int screenHeight = 1920, bool isDebug = false)
    {
        Application.Reset();
        var camera = Add<Camera>("Main Camera");
        camera.pixelWidth = screenWidth;
        camera.pixelHeight = screenHeight;

        var canvas = new GameObject("Canvas");
        var inputs = Panel("Entradas", canvas, true);
        rendimiento = Add<InputField>("Rendimiento (km/l)", inputs);
        costo = Add<InputField>("Costo combustible ($/l)", inputs);
        vehiculo = Add<Dropdown>("Tipo de vehiculo", inputs);
        var calculos = Add<Text>("Calculos disponibles", canvas);
        var results = Panel("Resultado", canvas, false);
        // The five result texts are handed out by index in the Set call below, 0 for distance
        // through 4 for total, so this order must match it.
        var resultTexts = new[] { "Distancia", "Tiempo", "Combustible", "Peajes", "Total" }.Select(name => Add<Text>(name, results)).ToArray();
        // A button's index is the cost column that SetColorOfTypeOfHourButtons compares with.
        var hourButtons = new[] { "Horario 0", "Horario 1", "Horario 2" }.Select(name => Add<Image>(name, results)).ToList();
        var loading = Panel("Cargando", canvas, false);
        Add<Text>("Cargando", loading).text = "CALCULANDO...";
        var alert = Panel("Alerta", canvas, false);
        var popUp = Panel("Publicidad", canvas, false);
        Add<Text>("Publicidad", popUp).text = "NO QUEDAN CALCULOS: MIRA UN VIDEO PARA OBTENER MAS";
        banner = Add<Image>("Banner", canvas);
        var thinUi = Panel("Pantalla angosta", canvas, false);
        Add<Text>("Pantalla", thinUi).text = "angosta";
        var otherUi = Panel("Pantalla normal", canvas, true);
        Add<Text>("Pantalla", otherUi).text = "normal";
        var console = Add<Text>("Consola", Panel("Consola", canvas, true));

        map = Add<OnlineMaps>("Map");
        (map.latitude, map.longitude) = (-33.45, -70.67);
        map.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        map.gameObject.AddComponent<Collider>();
        map.gameObject.AddComponent<OnlineMapsTextureControl>();

        var reference = Add<ReferenceManager>();
        reference.UserInterfaceManager = Add<UserInterfaceManager>();
        reference.NetworkManager = Add<NetworkManager>();
        reference.AdsManager = Add<AdsManager>();
        reference.MarkerController = Add<MarkerController>();
        reference.RouteController = Add<RouteController>();
        reference.DataManager = Add<DataManager>();
        reference.CalculationManager = Add<CalculationManager>();
        reference.CalculationManager.ReferenceOf = reference;
        var ui = reference.UserInterfaceManager;
        ui.ListOfInputFields = new List<TypeOfInputField>
        {
            new TypeOfInputField { TypeOfInput = TypeOfInput.Rendimiento, InputField = rendimiento },
            new TypeOfInputField { TypeOfInput = TypeOfInput.CostoCombustible, InputField = costo },
        };
        ui.tipoDeVehiculo = vehiculo;
        ui.IdaVueltaSwitch = Add<IdaVueltaSwitch>();
        // Each name must be a field declared on UserInterfaceManager itself, public or private; a
        // wrong name makes GetField return null and the constructor throw.
        Set(ui, "ReferenceOf", reference, "inputPanel", inputs, "resultPanel", results, "loadingPanel", loading,
            "advertPopUp", popUp, "alertPanel", alert, "alertTitle", Add<Text>("Alerta", alert),
            "alertMessage", Add<Text>("Mensaje", alert), "calculosAvailable", calculos, "distancia", resultTexts[0],
            "tiempo", resultTexts[1], "costoCombustible", resultTexts[2], "costoPeajes", resultTexts[3],
            "costoTotal", resultTexts[4], "typeOfHourButtons", hourButtons);
        Set(reference.NetworkManager, "serverUrl", serverUrl);
        Set(reference.AdsManager, "ReferenceOf", reference);
        Set(reference.MarkerController, "map", map);
        Set(reference.RouteController, "map", map);
        // Peajes.json must sit next to the executable; if it is missing, this throws before any
        // frame runs.
        Set(reference.DataManager, "peajesData", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Peajes.json"))));
        Set(Add<AddRemoveInput>(), "referenceOf", reference);
        Set(Add<RewardedAdsPlacement>(), "ReferenceOf", reference);
        var testMapApi = Add<TestMapAPI>();
        (testMapApi.peaje_lat, testMapApi.peaje_long) = (-34.9, -72.3);
        Add<TestGeoCoder>();
        var debugPrint = Add<DebugPrint>();
        debugPrint.IsDebug = isDebug;
        debugPrint.ConsoleText = console;
        // Two 1x1 sprites whose names are what Describe prints for the banner image, so the output
        // shows which one is up.
        var sprites = new[] { "banner-1", "banner-2" }.Select(name => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList();
        Set(Add<AdvertMail>(), "listOfSprite", sprites, "bannerImage", banner);
        Set(Add<AspectRatioManager>(), "listOfUiForThinAspectRatio", new List<GameObject> { thinUi }, "listOfUiForOtherAspectRatio", new List<GameObject> { otherUi });
    }

    /// <summary>Runs one typed command, then frames until nothing waits but time, and describes the screen.</summary>
    public string Run(string command)
    {
        // Empty entries are dropped, so extra spaces don't matter. A blank command gives no words,
        // FirstOrDefault returns null, and Run just runs frames and describes the screen, which is
        // how Main prints the first screen.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string said = string.Empty;
        switch (words.FirstOrDefault())
        {
            case null: break;
            case "press" when words.Length > 1:
                string[] typeAndMethod = words[1].Split('.');
                // Example: press UserInterfaceManager.SetNumberOfCalculosAvailable 3 finds the
                // first UserInterfaceManager and its public method, then converts "3" to int.
                // First throws if no component has that type name. A missing method name makes
                // GetMethod return null, and an overloaded one makes it throw.
                var target = components.First(component => component.GetType().Name == typeAndMethod[0]);
                var method = target.GetType().GetMethod(typeAndMethod[1]);
                // Every parameter gets the same text, all words after the method joined by spaces
                // and converted with the invariant culture; a method with no parameters ignores
                // them.
                object[] arguments = method.GetParameters().Select(p => Convert.ChangeType(string.Join(" ", words.Skip(2)), p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                method.Invoke(target, arguments);
                break;
            case "rendimiento": rendimiento.text = string.Join(" ", words.Skip(1)); break;
            case "costo": costo.text = string.Join(" ", words.Skip(1)); break;
            // Users count vehicles from 1 and the dropdown from 0: vehiculo 3 stores 2, and
            // Describe adds the 1 back.
            case "vehiculo": vehiculo.value = int.Parse(words[1]) - 1; break;
            case "origen": MapManager.OriginCoordinates = new LatLng(Number(words[1]), Number(words[2])); break;
            case "destino": MapManager.DestinationCoordinates = new LatLng(Number(words[1]), Number(words[2])); break;
            case "click":
                // Maps a screen position to map coordinates. The out arguments come longitude
                // first, and a miss makes said report the point as outside the map.
                bool hit = OnlineMapsTextureControl.instance.GetCoords(new Vector2((float)Number(words[1]), (float)Number(words[2])), out double lng, out double lat);
                said = hit ? "Mapa: " + lat.ToString("0.00000", CultureInfo.InvariantCulture) + ", " + lng.ToString("0.00000", CultureInfo.InvariantCulture) + "\n" : "Mapa: fuera del mapa\n";
                break;
            case "wait": Application.Wait((float)Number(words[1])); break;
            // Each sql command adds another PeajesParser, which stays in the components list like
            // any other component.
            case "sql": Add<PeajesParser>().tagsDB = new TextAsset(File.ReadAllText(words[1])); break;
            case "quit": Application.Quit(); break;
            // Unknown commands return here, so no frame runs and the screen is not described.
            default: return Help + "\n";
        }
        Application.RunUntilIdle();
        return said + Describe();
    }

    string Describe()
    {
        // Lists only components whose whole parent chain is active. A Text with empty text falls
        // through to null and is dropped. An Image shows its sprite name if it has one, or
        // "seleccionado" when tinted, which is how the yellow hour button appears. A plain white
        // Image is dropped.
        var lines = components.Where(Visible).Select(component => component switch
        {
            Text text when text.text != string.Empty => component.name + ": " + text.text.TrimEnd(),
            InputField input => component.name + ": " + input.text,
            Dropdown dropdown => component.name + ": " + (dropdown.value + 1),
            Image image when image.sprite != null => component.name + ": " + image.sprite.name,
            Image image when image.color != Color.white => component.name + ": seleccionado",
            _ => null,
        }).Where(line => line != null).ToList();
        // Markers and route lines come from the map itself and are listed whether or not any panel
        // is shown.
        lines.AddRange(map.markers.Select(marker => "Marcador: " + marker.label + " (" + marker.latitude + ", " + marker.longitude + ")"));
        lines.AddRange(map.lines.Select(line => "Ruta: " + line.Count + " puntos"));
        return string.Join("\n", lines) + "\n";
    }

    static bool Visible(Component component)
    {
        // Walks from the component up to the root; one inactive object on the way hides it.
        for (var transform = component.transform; transform != null; transform = transform.parent)
        {
            if (!transform.gameObject.activeSelf) return false;
        }
        return true;
    }

    /// <summary>
    /// Uses the invariant culture so a dot is always the decimal separator, whatever the machine's
    /// locale.
    /// </summary>
    static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Each component gets its own new GameObject, named after the type when no name is given; with
    /// no parent it stays at the root.
    /// </summary>
    T Add<T>(string name = null, GameObject parent = null) where T : Component, new()
    {
        var component = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        component.transform.SetParent(parent?.transform);
        components.Add(component);
        return component;
    }

    /// <summary>
    /// Panels are not added to components, so only their children can appear in Describe.
    /// </summary>
    static GameObject Panel(string name, GameObject parent, bool active)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(parent.transform);
        panel.SetActive(active);
        return panel;
    }

    /// <summary>Sets serialized fields, private ones too, as the scene file would: name, value, name, value...</summary>
    static void Set(object target, params object[] fieldsAndValues)
    {
        // Arguments come in name and value pairs, and an odd count throws on the last index.
        // GetField doesn't return private fields declared in a base class, so a private field can
        // only be named on the target's own type.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
        }
    }

    static void Main(string[] args)
    {
        // The URL is written back to the environment because the web request layer reads STUBS_URL
        // on every request; this makes it reach the same server this scene was given.
        string serverUrl = Environment.GetEnvironmentVariable("STUBS_URL") ?? "http://127.0.0.1:5080";
        Environment.SetEnvironmentVariable("STUBS_URL", serverUrl);
        // Takes the word after --screen, e.g. --screen 720x1280 gives 720 by 1280. With no such
        // word the default is used, and a malformed size throws FormatException.
        string screen = args.SkipWhile(arg => arg != "--screen").Skip(1).FirstOrDefault() ?? "1080x1920";
        int[] size = screen.Split('x').Select(int.Parse).ToArray();
        var scene = new Scene(serverUrl, size[0], size[1], args.Contains("--debug"));
        // An empty command runs the first frames and prints the starting screen before any input.
        Console.Write(scene.Run(string.Empty));
        Console.WriteLine(Help);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.Write(scene.Run(line));
            // The loop ends once quit has been run and described, or at the end of input.
            if (line.Trim() == "quit") break;
        }
    }
}
