// Plays ArcGIS's part, with the stand-ins of stubs/, so that the plug-in can be started and
// used here: it loads the plug-in into a map, scene or globe, desktop or Engine, and turns
// typed lines into what the controller and the user do. See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ArcGIS3DxWare;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.SystemUI;
using TDx.TDxInput;

static class Program
{
    static int Main(string[] args)
    {
        // The first argument that does not start with "--" names the view kind. If there is none,
        // kind is null, the check below fails, and the program prints usage and returns 2.
        string kind = args.FirstOrDefault(a => !a.StartsWith("--"));
        bool engine = args.Contains("--engine");
        if (kind != "map" && kind != "scene" && kind != "globe")
        {
            Console.Error.WriteLine("usage: ArcGIS3DxWare.Example.exe map|scene|globe [--engine] < actions");
            return 2;
        }

        object hook;
        IMap map = null;
        IScene scene = null;
        List<ICommand> commands = new List<ICommand>();
        if (kind == "map")
        {
            MxApplicationClass app = new MxApplicationClass();
            // The map control and the desktop document are both MapHost, so FocusMap is read the
            // same way for each. The hook handed to the commands is the control itself in Engine
            // and the application on desktop.
            MapHost host = engine ? new MapControlClass() : (MapHost)app.Document;
            hook = engine ? (object)host : app;
            map = host.FocusMap;
            ((IActiveView)map).FullExtent = Envelope(-400, -300, 0, 1200, 900, 0);
            ((IActiveView)map).Extent = Envelope(0, 0, 0, 800, 600, 0);
        }
        else
        {
            if (engine)
                hook = kind == "scene" ? (object)new SceneControlClass() : new GlobeControlClass();
            else
                hook = kind == "scene" ? (object)new SxApplicationClass() : new GMxApplicationClass();
            // The globe is used through IScene, so the layer and camera calls below serve scene
            // and globe alike.
            scene = kind == "scene" ? new SceneHookHelperClass { Hook = hook }.Scene : (IScene)new GlobeHookHelperClass { Hook = hook }.Globe;
            // One layer gives the view an extent: 300 by 400 for a scene, and -180..180 by -90..90
            // for a globe.
            scene.AddLayer(new LayerClass { AreaOfInterest = kind == "scene" ? Envelope(0, 0, 0, 300, 400, 0) : Envelope(-180, -90, 0, 180, 90, 0) }, true);
            // Only the scene camera is reset. SetDefaultsMBB(null) falls back to the scene's own
            // extent, which is the layer just added.
            if (kind == "scene")
                scene.SceneGraph.ActiveViewer.Camera.SetDefaultsMBB(null);
        }

        if (engine)
        {
            // As a toolbar control does: the commands are created directly
            commands.Add(new SpaceDeviceCmd());
        }
        else
        {
            // As the desktop does: start the extension, open a document, and create the toolbar's items
            SpaceDeviceToolbar toolbar = new SpaceDeviceToolbar();
            // Startup takes its argument by ref, so it gets a copy of hook, and anything it
            // assigns cannot replace the hook given to the commands.
            object initializationData = hook;
            ((IExtension)toolbar).Startup(ref initializationData);
            // This is raised after Startup, so the NewDocument handler that Startup subscribed
            // receives it.
            RaiseNewDocument(((IApplication)hook).Document);
            IItemDef item = new ItemDefClass();
            // The commands keep the toolbar's item order, so commands[0], which "click" uses, is
            // the toolbar's first item.
            for (int i = 0; i < ((IToolBarDef)toolbar).ItemCount; i++)
            {
                ((IToolBarDef)toolbar).GetItemInfo(i, item);
                commands.Add((ICommand)CreateFromProgId(item.ID));
            }
        }
        // For a globe the free-navigation toggle comes last, so "toggle" reaches it. In Engine map
        // or scene there is only one command, so "click" and "toggle" both reach SpaceDeviceCmd.
        if (kind == "globe")
            commands.Add(new FreeNavigationToggleCmd());
        // OnCreate runs only once every command exists, and each command gets the same hook.
        foreach (ICommand command in commands)
            command.OnCreate(hook);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // Every word after the first is parsed as an invariant-culture double. A word that is
            // not a number throws FormatException and ends the program, and too few numbers throw
            // IndexOutOfRangeException when the action reads them.
            double[] n = words.Skip(1).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            string state = "";
            switch (words[0])
            {
                case "move":
                    // "move" takes seven numbers and passes them to the driver in the order given.
                    Driver.PostSensorInput(n[0], n[1], n[2], n[3], n[4], n[5], n[6]);
                    break;
                case "key":
                    // "key" takes one number, truncated to int.
                    Driver.PressKey((int)n[0]);
                    break;
                case "click":
                case "toggle":
                    ICommand clicked = commands[words[0] == "click" ? 0 : commands.Count - 1];
                    clicked.OnClick();
                    // Only "click" and "toggle" report the command's checked state, whether any
                    // settings form is visible, and both sensitivity factors.
                    state = string.Format(" | checked {0} window {1} rotation sensitivity {2} translation sensitivity {3}",
                        clicked.Checked, Application.OpenForms.OfType<SpaceDeviceSettingsForm>().Any(f => f.Visible) ? "shown" : "hidden",
                        F(SpaceDeviceEnvClass.RotationFactor), F(SpaceDeviceEnvClass.TranslationFactor));
                    break;
                case "add":
                    // "add" takes six numbers, xMin yMin zMin xMax yMax zMax. In map mode scene is
                    // null, so this action works only for scene and globe.
                    scene.AddLayer(new LayerClass { AreaOfInterest = Envelope(n[0], n[1], n[2], n[3], n[4], n[5]) }, true);
                    break;
                default:
                    Console.WriteLine("unknown action: " + words[0]);
                    // continue skips DoEvents and the view line, so an unknown action prints only
                    // this message.
                    continue;
            }
            // Pumps pending Windows Forms messages before the view is read and printed.
            Application.DoEvents();
            Console.WriteLine(View(kind, map, scene) + state);
        }

        // Commands that implement IDisposable are disposed only after input ends, and before the
        // connected-device count is reported.
        foreach (IDisposable command in commands.OfType<IDisposable>())
            command.Dispose();
        Console.WriteLine("device connected: " + (Driver.ConnectedDevices > 0));
        return 0;
    }

    /// <summary>
    /// Prints the state the navigation left behind. For a map that is extent, rotation and dynamic
    /// mode; for a scene, the camera's points and roll; for a globe, orientation mode, observer and
    /// target as latitude, longitude and altitude, and free navigation.
    /// </summary>
    static string View(string kind, IMap map, IScene scene)
    {
        if (kind == "map")
        {
            IActiveView view = (IActiveView)map;
            IEnvelope e = view.Extent;
            return string.Format("extent {0} {1} {2} {3} rotation {4} dynamic {5}", F(e.XMin), F(e.YMin), F(e.XMax), F(e.YMax),
                F(view.ScreenDisplay.DisplayTransformation.Rotation), ((IDynamicMap)map).DynamicMapEnabled ? "on" : "off");
        }
        ICamera camera = scene.SceneGraph.ActiveViewer.Camera;
        if (kind == "scene")
            return string.Format("observer {0} target {1} roll {2}", P(camera.Observer), P(camera.Target), F(camera.RollAngle));
        IGlobeCamera globeCamera = (IGlobeCamera)camera;
        double lat = 0, lon = 0, alt = 0, targetLat = 0, targetLon = 0, targetAlt = 0;
        // The ref outputs start at zero and are overwritten by the globe camera.
        globeCamera.GetObserverLatLonAlt(ref lat, ref lon, ref alt);
        globeCamera.GetTargetLatLonAlt(ref targetLat, ref targetLon, ref targetAlt);
        return string.Format("mode {0} observer {1} {2} {3} target {4} {5} {6} free navigation {7}",
            globeCamera.OrientationMode == esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal ? "global" : "local",
            F(lat), F(lon), F(alt), F(targetLat), F(targetLon), F(targetAlt), SpaceDeviceEnvClass.FreeNavigationMode ? "on" : "off");
    }

    static string F(double value)
    {
        // Prints up to four decimals with trailing zeros dropped, so 2.5 gives "2.5" and 1/3 gives
        // "0.3333".
        return value.ToString("0.####", CultureInfo.InvariantCulture);
    }

    static string P(IPoint point)
    {
        return F(point.X) + " " + F(point.Y) + " " + F(point.Z);
    }

    static IEnvelope Envelope(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
    {
        // The initializer sets the Z range and PutCoords sets X and Y. For example, Envelope(0, 0,
        // 0, 800, 600, 0) is 800 wide and 600 high at Z 0.
        IEnvelope envelope = new EnvelopeClass { ZMin = zMin, ZMax = zMax };
        envelope.PutCoords(xMin, yMin, xMax, yMax);
        return envelope;
    }

    static void RaiseNewDocument(IDocument document)
    {
        (document as MxDocumentClass)?.RaiseNewDocument();
        (document as SxDocumentClass)?.RaiseNewDocument();
        (document as GMxDocumentClass)?.RaiseNewDocument();
    }

    /// <summary>Creates a class of the plug-in by its ProgId, as the host does.</summary>
    static object CreateFromProgId(string progId)
    {
        // Searches the plug-in's assembly for the type whose ProgId attribute matches. First
        // throws InvalidOperationException when no type matches.
        Type type = typeof(SpaceDeviceCmd).Assembly.GetTypes()
            .First(t => ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute)))?.Value == progId);
        return Activator.CreateInstance(type);
    }
}
