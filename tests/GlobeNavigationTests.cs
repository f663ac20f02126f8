/*
 * Drives globe navigation through a fake ArcGlobe application. Each test gets a fresh application,
 * its globe display and camera, and a command created on it, then posts device input and keys and
 * reads the observer back as latitude, longitude and altitude. The tests cover global mode around
 * the globe centre and its clamps, distance-based scaling of translation, the key 2 switch to
 * local mode and the key 31 reset. They also cover free navigation through the toggle command and
 * the navigating and tile-fetch flags across a release.
 */
using System;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GlobeCore;
using Xunit;

namespace ArcGIS3DxWare.Tests
{
    public class GlobeNavigationTests : PluginTest
    {
        /// <summary>
        /// Two equatorial Earth radii in kilometres, the altitude at which the tests expect the
        /// distance scale to count as 1.
        /// </summary>
        private const double TwoRadiiKilometres = 2 * 6378.137;
        private readonly GMxApplicationClass m_app = new GMxApplicationClass();
        private readonly IGlobeDisplay m_display;
        private readonly ICamera m_camera;

        public GlobeNavigationTests()
        {
            m_display = ((IGMxDocument)m_app.Document).Globe.GlobeDisplay;
            m_camera = m_display.ActiveViewer.Camera;
            Create(m_app);
        }

        private IGlobeCamera GlobeCamera => (IGlobeCamera)m_camera;

        /// <summary>
        /// True when the target lies within 1e-9 of the origin (squared length below 1e-18),
        /// meaning the camera looks at the globe centre.
        /// </summary>
        private bool TargetAtCentre => m_camera.Target.X * m_camera.Target.X + m_camera.Target.Y * m_camera.Target.Y
            + m_camera.Target.Z * m_camera.Target.Z < 1e-18;

        [Fact]
        public void GlobalModeMovesLatitudeLongitudeAndAltitudeAroundTheCentre()
        {
            Move(10, 100, -10);
            // tx drives longitude, tz drives latitude (negative tz goes north) and ty drives
            // altitude. A ty of 100 raises the observer 500 km, while 10 on each horizontal axis
            // gives 0.5 degree at factor 0.5.
            Assert.Equal(new[] { 0.5, 0.5, TwoRadiiKilometres + 500 }, Observer(m_camera), new Close(1e-6));
            Assert.True(TargetAtCentre);
        }

        [Fact]
        public void GlobalModeHoldsLatitudeWithin89DegreesAndAltitudeAbove0001()
        {
            // A push of -2000 would carry latitude far past the pole, so it stops at 89. A push of
            // 4000 from there stops at -89, and ty -10000 floors the altitude at 0.001 km.
            Move(0, 0, -2000);
            Assert.Equal(89, Observer(m_camera)[0], 6);
            Move(0, 0, 4000);
            Assert.Equal(-89, Observer(m_camera)[0], 6);
            Move(0, -10000, 0);
            Assert.Equal(0.001, Observer(m_camera)[2], 6);
        }

        [Fact]
        public void TheDistanceToTheSphereScalesTranslationWithinItsClamp()
        {
            // Two radii up, the distance counts as 1
            Move(10, 0, 0);
            Assert.Equal(0.5, Observer(m_camera)[1], 6);
            // A tenth of a radius up, a tenth of the step
            GlobeCamera.SetObserverLatLonAlt(0, 0, 637.8137);
            Move(10, 0, 0);
            Assert.Equal(0.05, Observer(m_camera)[1], 6);
            // At the surface the distance counts as 1e-7
            GlobeCamera.SetObserverLatLonAlt(0, 0, 0.000001);
            Move(10, 0, 0);
            // At 1e-6 km, altitude over the radius would be about 1.6e-10. The expected 5e-8 is
            // therefore the 0.5-degree step times the lower clamp of 1e-7.
            Assert.Equal(5e-8, Observer(m_camera)[1], 10);
        }

        [Fact]
        public void Key2SwitchesOrientationModeAndKey31ResetsTheAltitudeKeepingTheMode()
        {
            Key(31);
            Assert.Equal(esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal, GlobeCamera.OrientationMode);
            Assert.Equal(19000, Observer(m_camera)[2], 6);

            Key(2);
            Assert.Equal(esriGlobeCameraOrientationMode.esriGlobeCameraOrientationLocal, GlobeCamera.OrientationMode);
            // Local mode aims the target away from the globe centre.
            Assert.False(TargetAtCentre);
            Move(0, 100, 0);
            Key(31);
            Assert.Equal(esriGlobeCameraOrientationMode.esriGlobeCameraOrientationLocal, GlobeCamera.OrientationMode);
            // Key 31 resets the altitude to 19000 without leaving local mode.
            Assert.Equal(19000, Observer(m_camera)[2], 6);

            Key(2);
            Assert.Equal(esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal, GlobeCamera.OrientationMode);
            // Switching back to global mode aims the target at the centre again.
            Assert.True(TargetAtCentre);
        }

        [Fact]
        public void LocalModeOrbitsAndFreeNavigationMovesAlongTheCameraAxes()
        {
            FreeNavigationToggleCmd toggle = new FreeNavigationToggleCmd();
            toggle.OnCreate(m_app);
            Assert.True(toggle.Enabled);
            FreeNavigationToggleCmd mapToggle = new FreeNavigationToggleCmd();
            mapToggle.OnCreate(new MxApplicationClass());
            Assert.False(mapToggle.Enabled);
            FreeNavigationToggleCmd noViewerToggle = new FreeNavigationToggleCmd();
            noViewerToggle.OnCreate(new GlobeControlWithoutViewer());
            // The toggle must stay disabled in the map application, and also for a globe control
            // whose Globe is null.
            Assert.False(noViewerToggle.Enabled);

            Key(2);
            // A tilt towards straight down more than twice the remaining angle is refused
            IPoint untilted = m_camera.Target;
            Move(0, 0, 0, -1, 0, 0, 1);
            AssertPoint(m_camera.Target, untilted.X, untilted.Y, untilted.Z);
            double[] before = Observer(m_camera);
            Move(0, 0, -100);
            double[] orbited = Observer(m_camera);
            Assert.Equal(before[2], orbited[2], 6);
            // In local mode tz -100 orbits the observer: latitude grows by 0.5 radian, about 28.65
            // degrees, while altitude stays put.
            Assert.Equal(before[0] + 0.5 * 180 / Math.PI, orbited[0], 6);

            toggle.OnClick();
            Assert.True(toggle.Checked);
            IPoint observer = m_camera.Observer, target = m_camera.Target;
            IVector3D sight = new Vector3DClass();
            sight.ConstructDifference(target, observer);
            sight.Magnitude = 0.05;
            Move(0, 0, -10);
            // With free navigation on, tz -10 moves observer and target together by 0.05 along the
            // line of sight, so the view direction is kept.
            AssertPoint(m_camera.Observer, observer.X + sight.XComponent, observer.Y + sight.YComponent, observer.Z + sight.ZComponent);
            AssertPoint(m_camera.Target, target.X + sight.XComponent, target.Y + sight.YComponent, target.Z + sight.ZComponent);
            toggle.OnClick();
            Assert.False(toggle.Checked);
        }

        [Fact]
        public void LocalModeReleaseStopsNavigatingAndTheTargetIsKeptAboveGround()
        {
            Key(2);
            Move(0, 0, -1);
            Assert.True(m_display.IsNavigating);
            // While navigating, tile fetching is suspended. The release must restore both flags.
            Assert.True(((GlobeDisplayClass)m_display).TileFetchSuspended);
            Release();
            Assert.False(m_display.IsNavigating);
            Assert.False(((GlobeDisplayClass)m_display).TileFetchSuspended);

            IPoint observer = new PointClass(), target = new PointClass();
            observer.PutCoords(1.5, 0);
            target.PutCoords(0.5, 0);
            target.Z = 0.1;
            m_camera.Observer = observer;
            m_camera.Target = target;
            Move(1e-9, 0, 0);
            double scale = 0.4 / Math.Sqrt(1.01);
            // Observer (1.5, 0, 0) and target (0.5, 0, 0.1) give the sight direction (-1, 0, 0.1),
            // whose length is √1.01. Scaling by 0.4/√1.01 ≈ 0.398 leaves the target 0.4 from the
            // observer along that same direction, at X ≈ 1.102.
            AssertPoint(m_camera.Target, 1.5 - scale, 0, 0.1 * scale);
        }

        /// <summary>
        /// A globe control whose Globe is null, used to check that the free-navigation toggle stays
        /// disabled.
        /// </summary>
        private class GlobeControlWithoutViewer : IGlobeControl
        {
            public IGlobe Globe => null;
        }
    }
}
