/*
 * Checks the command and toolbar classes against the fake host objects. SpaceDeviceCmd is created
 * on scene, map and engine control hooks, and the tests follow its click through the settings
 * window and its driver connection through hook updates and disposal. SpaceDeviceToolbar is
 * started as an extension in each application, and the COM register and unregister functions are
 * checked for the component category keys they write. Commands go through the base class Create,
 * so the base Dispose unplugs the driver after each test.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using Microsoft.Win32;
using TDx.TDxInput;
using Xunit;

namespace ArcGIS3DxWare.Tests
{
    public class CommandTests : PluginTest
    {
        [Fact]
        public void ClickShowsAndHidesTheSettingsWindowInASceneAndItsValuesDriveTheNavigation()
        {
            // Before OnCreate the command reports itself disabled. After Create against a scene
            // holding a layer it must report enabled.
            Assert.False(new SpaceDeviceCmd().Enabled);
            SxApplicationClass app = new SxApplicationClass();
            IScene scene = ((ISxDocument)app.Document).Scene;
            scene.AddLayer(Layer(Envelope(0, 0, 300, 400)), true);
            // The camera defaults come from the 300 by 400 layer, which puts the observer at X =
            // 150. The later move is measured from that point.
            scene.SceneGraph.ActiveViewer.Camera.SetDefaultsMBB(null);
            SpaceDeviceCmd command = Create(app);
            Assert.True(command.Enabled);

            command.OnClick();
            Assert.True(command.Checked);
            SpaceDeviceSettingsForm form = Application.OpenForms.OfType<SpaceDeviceSettingsForm>().Single(f => f.Visible);
            NumericUpDown rotation = (NumericUpDown)form.Controls.Find("nUpDownRotation", true).Single();
            NumericUpDown translation = (NumericUpDown)form.Controls.Find("nUpDownTranslation", true).Single();
            Assert.Equal(0.5m, rotation.Value);
            Assert.Equal(0.5m, translation.Value);
            // The numeric control is expected to feed the translation factor straight into
            // navigation. At 1, a push of 10 moves the observer 0.1 along X, twice the 0.05 that
            // SceneNavigationTests sees at the default 0.5.
            translation.Value = 1;
            Move(10, 0, 0);
            Assert.Equal(150.1, scene.SceneGraph.ActiveViewer.Camera.Observer.X, 6);

            // A second click must uncheck the command and hide the same form instance rather than
            // open a new one.
            command.OnClick();
            Assert.False(command.Checked);
            Assert.False(form.Visible);

            // In the map application a click leaves the command unchecked and leaves no form
            // visible.
            SpaceDeviceCmd mapCommand = Create(new MxApplicationClass());
            mapCommand.OnClick();
            Assert.False(mapCommand.Checked);
            Assert.DoesNotContain(Application.OpenForms.OfType<Form>(), f => f.Visible);
        }

        [Fact]
        public void AHookUpdateReconnectsAndDisposingAnEngineCommandDisconnects()
        {
            MxApplicationClass app = new MxApplicationClass();
            SpaceDeviceCmd command = Create(app);
            // Unplugging first means the single connection counted next can only come from the
            // hook update.
            Driver.Unplug();
            IMxDocument document = (IMxDocument)app.Document;
            // Assigning the active view to itself serves as the hook update. Afterwards exactly
            // one device must be connected.
            document.ActiveView = document.ActiveView;
            Assert.Equal(1, Driver.ConnectedDevices);
            // Disposing the ArcMap command keeps the connection, unlike the engine command
            // disposed below.
            command.Dispose();
            Assert.Equal(1, Driver.ConnectedDevices);
            Driver.Unplug();

            MapControlClass control = new MapControlClass();
            control.ActiveView.Extent = Envelope(0, 0, 800, 600);
            SpaceDeviceCmd engineCommand = Create(control);
            Move(10, 0, 0);
            Move(10, 0, 0);
            // Both pushes are applied only at the release, giving the same 2-unit pan that
            // MapNavigationTests expects from the map application.
            Release();
            AssertEnvelope(control.ActiveView.Extent, 2, 0, 802, 600);
            // The engine command is expected to sit in the static
            // SpaceDeviceEnvClass.SpaceDeviceCommand. Disposing it clears that field and drops the
            // device count to zero.
            Assert.Same(engineCommand, SpaceDeviceEnvClass.SpaceDeviceCommand);
            engineCommand.Dispose();
            Assert.Equal(0, Driver.ConnectedDevices);
            Assert.Null(SpaceDeviceEnvClass.SpaceDeviceCommand);
        }

        [Theory]
        [InlineData("map")]
        [InlineData("scene")]
        [InlineData("globe")]
        public void TheExtensionFollowsTheNewDocumentEventOfEachApplication(string kind)
        {
            IApplication app = kind == "map" ? new MxApplicationClass() : kind == "scene" ? (IApplication)new SxApplicationClass() : new GMxApplicationClass();
            Action raiseNewDocument = () =>
            {
                (app.Document as MxDocumentClass)?.RaiseNewDocument();
                (app.Document as SxDocumentClass)?.RaiseNewDocument();
                (app.Document as GMxDocumentClass)?.RaiseNewDocument();
            };
            SpaceDeviceToolbar toolbar = new SpaceDeviceToolbar();
            // Startup takes its initialization data by ref, so the application has to be held in
            // an object variable.
            object initializationData = app;
            ((IExtension)toolbar).Startup(ref initializationData);
            UID toolbarId = new UIDClass { Value = "{" + typeof(SpaceDeviceToolbar).GUID + "}" };
            // Startup alone adds no toolbar. The bar appears only once the document's new-document
            // event is raised.
            Assert.Null(app.Document.CommandBars.Find(toolbarId, false, true));
            raiseNewDocument();
            Assert.NotNull(app.Document.CommandBars.Find(toolbarId, false, true));
            ((IExtension)toolbar).Shutdown();
            raiseNewDocument();

            IItemDef item = new ItemDefClass();
            // The toolbar definition holds one item, and that item's ID must be the command's
            // ProgId.
            Assert.Equal(1, ((IToolBarDef)toolbar).ItemCount);
            ((IToolBarDef)toolbar).GetItemInfo(0, item);
            Assert.Equal(typeof(SpaceDeviceCmd).GetCustomAttribute<ProgIdAttribute>().Value, item.ID);
        }

        [Fact]
        public void TheRegisterFunctionsPutEachClassInItsCategoriesAndUnregisterTakesItOut()
        {
            Type[] commands = { typeof(GMxCommands), typeof(ControlsCommands), typeof(MxCommands), typeof(SxCommands) };
            Type[] toolbars = { typeof(GMxCommandBars), typeof(GMxExtensions), typeof(MxCommandBars), typeof(MxExtension),
                typeof(SxCommandBars), typeof(SxExtensions), typeof(ControlsToolbars) };
            // Each case pairs a class with the exact categories it must land in.
            // FreeNavigationToggleCmd goes only into the globe and controls command categories.
            var cases = new[] {
                (typeof(SpaceDeviceCmd), commands),
                (typeof(FreeNavigationToggleCmd), new[] { typeof(GMxCommands), typeof(ControlsCommands) }),
                (typeof(SpaceDeviceToolbar), toolbars) };
            foreach (var (type, categories) in cases)
            {
                // A category counts as registered when the key CLSID\{class GUID}\Implemented
                // Categories\{category GUID} exists under HKEY_CLASSES_ROOT.
                Func<Type, bool> registered = category => Registry.ClassesRoot.OpenSubKey(
                    "CLSID\\{" + type.GUID + "}\\Implemented Categories\\{" + category.GUID + "}") != null;
                Invoke(type, typeof(ComRegisterFunctionAttribute));
                // Expected and actual membership are compared over all eleven categories, so an
                // extra registration fails the test just as a missing one does.
                Assert.Equal(commands.Concat(toolbars).Select(c => categories.Contains(c)), commands.Concat(toolbars).Select(registered));
                Invoke(type, typeof(ComUnregisterFunctionAttribute));
                // After unregistering, none of the eleven category keys may remain for the class.
                Assert.DoesNotContain(true, commands.Concat(toolbars).Select(registered));
            }
        }

        private static void Invoke(Type type, Type attribute)
        {
            // Finds the one static non-public method carrying the attribute and calls it with the
            // class's Type, which is how COM registration calls such functions.
            type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Single(m => m.IsDefined(attribute)).Invoke(null, new object[] { type });
        }
    }
}
