/*
 * Base class for the plug-in tests. The constructor resets the static settings, and Create builds
 * commands against a host hook and initializes them as the host would. The input helpers post
 * sensor and key events through the driver, and Dispose unplugs it. Geometry builders and
 * tolerance-based assertions complete the shared set.
 */
using System;
using System.Collections.Generic;
using ArcGIS3DxWare;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GlobeCore;
using TDx.TDxInput;
using Xunit;

// The plug-in keeps its settings in static state, and the driver posts to every connected device.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArcGIS3DxWare.Tests
{
    /// <summary>Creates commands as the host does, and unplugs the controller after each test.</summary>
    public abstract class PluginTest : IDisposable
    {
        /// <summary>
        /// Keeps a reference to each command created through Create for the life of the test
        /// object.
        /// </summary>
        private readonly List<SpaceDeviceCmd> m_commands = new List<SpaceDeviceCmd>();

        protected PluginTest()
        {
            // Every test starts at factor 0.5 with free navigation off. Expected numbers across
            // the test classes assume these values, for example a scene push of 10 moving 0.05.
            SpaceDeviceEnvClass.RotationFactor = 0.5;
            SpaceDeviceEnvClass.TranslationFactor = 0.5;
            SpaceDeviceEnvClass.FreeNavigationMode = false;
        }

        public void Dispose()
        {
            // Unplugging after each test drops the devices connected during it, so a later test's
            // input is not posted to these commands.
            Driver.Unplug();
        }

        protected SpaceDeviceCmd Create(object hook)
        {
            SpaceDeviceCmd command = new SpaceDeviceCmd();
            // OnCreate with the hook is the host's initialization step. The tests pass
            // applications, a map control and a scene control here.
            command.OnCreate(hook);
            m_commands.Add(command);
            return command;
        }

        protected static void Move(double tx, double ty, double tz, double rx = 0, double ry = 0, double rz = 0, double angle = 0)
        {
            Driver.PostSensorInput(tx, ty, tz, rx, ry, rz, angle);
        }

        protected static void Key(int keyCode)
        {
            Driver.PressKey(keyCode);
        }

        protected static void Release()
        {
            // An all-zero input stands for letting go of the device. The tests expect map moves to
            // be applied and navigation to end on it.
            Driver.PostSensorInput(0, 0, 0, 0, 0, 0, 0);
        }

        protected static IEnvelope Envelope(double xMin, double yMin, double xMax, double yMax, double zMin = 0, double zMax = 0)
        {
            // The Z range is set in the initializer; PutCoords then sets only X and Y.
            IEnvelope envelope = new EnvelopeClass { ZMin = zMin, ZMax = zMax };
            envelope.PutCoords(xMin, yMin, xMax, yMax);
            return envelope;
        }

        protected static ILayer Layer(IEnvelope extent)
        {
            return new LayerClass { AreaOfInterest = extent };
        }

        protected static void AssertEnvelope(IEnvelope actual, double xMin, double yMin, double xMax, double yMax)
        {
            // Compares all four bounds in one call so a failure reports the whole envelope.
            Assert.Equal(new[] { xMin, yMin, xMax, yMax }, new[] { actual.XMin, actual.YMin, actual.XMax, actual.YMax },
                new Close(1e-6));
        }

        protected static void AssertPoint(IPoint actual, double x, double y, double z, double tolerance = 1e-6)
        {
            Assert.Equal(new[] { x, y, z }, new[] { actual.X, actual.Y, actual.Z }, new Close(tolerance));
        }

        /// <summary>Latitude, longitude and altitude of the globe camera's observer.</summary>
        protected static double[] Observer(ICamera camera)
        {
            double lat = 0, lon = 0, alt = 0;
            ((IGlobeCamera)camera).GetObserverLatLonAlt(ref lat, ref lon, ref alt);
            return new[] { lat, lon, alt };
        }

        protected class Close : IEqualityComparer<double>
        {
            private readonly double m_tolerance;
            public Close(double tolerance) { m_tolerance = tolerance; }
            public bool Equals(double x, double y) { return Math.Abs(x - y) <= m_tolerance; }
            /// <summary>
            /// A constant hash keeps hashing consistent with a tolerance-based Equals, under which
            /// nearby values must compare equal.
            /// </summary>
            public int GetHashCode(double value) { return 0; }
        }
    }
}
