/*
 * Runs 3D scene navigation against a fake ArcScene application holding one 300 by 400 layer, with
 * its camera set from that layer's bounds. Each test posts device input and checks the camera's
 * observer, target and roll, and the scene graph's navigating flag. The tests also cover the reset
 * key and how adding a layer sets the translation factor.
 */
using System;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace ArcGIS3DxWare.Tests
{
    public class SceneNavigationTests : PluginTest
    {
        private readonly IScene m_scene;
        private readonly ICamera m_camera;

        public SceneNavigationTests()
        {
            SxApplicationClass app = new SxApplicationClass();
            m_scene = ((ISxDocument)app.Document).Scene;
            m_scene.AddLayer(Layer(Envelope(0, 0, 300, 400)), true);
            m_camera = m_scene.SceneGraph.ActiveViewer.Camera;
            // The tests expect this to aim at target (150, 200, 0) from observer (150, 200 - 1000
            // cos 30°, 500), which is 1000 away at 30 degrees elevation.
            m_camera.SetDefaultsMBB(null);
            Create(app);
        }

        [Fact]
        public void InputMovesAndTurnsTheCameraAndTheReleaseEndsNavigating()
        {
            SceneControlClass emptyScene = new SceneControlClass();
            ICamera emptyCamera = emptyScene.Scene.SceneGraph.ActiveViewer.Camera;
            // A second command on an empty scene control receives the same posted input. After the
            // release its camera is expected at observer (0, -2, 1) looking at the origin.
            Create(emptyScene);

            Move(10, 0, 0);
            // A push of 10 at factor 0.5 moves the observer 0.05 along X.
            AssertPoint(m_camera.Observer, 150.05, 200 - 1000 * Math.Cos(Math.PI / 6), 500);
            Assert.True(m_scene.SceneGraph.IsNavigating);

            IPoint target = m_camera.Target;
            Move(0, 0, 0, 0, 1, 0, 100);
            Assert.NotEqual(target.X, m_camera.Target.X, 6);

            Move(0, 0, 0, 0, 0, 1, 100);
            // A twist of 100 about Z rolls the camera by -1.
            Assert.Equal(-1, m_camera.RollAngle, 6);

            Release();
            Assert.False(m_scene.SceneGraph.IsNavigating);
            AssertPoint(emptyCamera.Observer, 0, -2, 1);
            AssertPoint(emptyCamera.Target, 0, 0, 0);
        }

        [Fact]
        public void Key31ResetsTheCameraAndALayerSetsTheTranslationSensitivity()
        {
            Move(10, 0, 10, 0, 0, 1, 100);
            Key(31);
            AssertPoint(m_camera.Observer, 150, 200 - 1000 * Math.Cos(Math.PI / 6), 500);
            AssertPoint(m_camera.Target, 150, 200, 0);
            Assert.Equal(0, m_camera.RollAngle, 6);
            // The reset also sets the display bounds to the layer extent widened by 5% on each
            // side: 300 by 400 becomes -15..315 by -20..420.
            AssertEnvelope(((IScreenDisplay)m_scene.SceneGraph).DisplayTransformation.Bounds, -15, -20, 315, 420);

            m_scene.AddLayer(Layer(Envelope(0, 0, 600, 800, 0, 100)), true);
            // TranslationFactor becomes 0.005 times the extent diagonal √(600² + 800² + 100²) ≈
            // 1004.99, about 5.02. The new layer's extent covers the first one here.
            Assert.Equal(Math.Sqrt(600 * 600 + 800 * 800 + 100 * 100) * 0.005, SpaceDeviceEnvClass.TranslationFactor, 9);
        }

        [Fact]
        public void NearThePoleRotationIsDroppedButTranslationApplies()
        {
            m_camera.Observer = PointFrom(150, 200, 100);
            m_camera.Target = PointFrom(150, 200.1, 0);
            Move(10, 0, 0, 1, 0, 0, 0.01);
            IVector3D sight = new Vector3DClass();
            sight.ConstructDifference(m_camera.Target, m_camera.Observer);
            Assert.Equal(150.05, m_camera.Observer.X, 6);
            // With the observer almost straight above the target, the sight keeps its Y to Z ratio
            // of -0.001, so the rotation is dropped. The push of 10 still moves X by 0.05.
            Assert.Equal(-0.001, sight.YComponent / sight.ZComponent, 6);
        }

        private static IPoint PointFrom(double x, double y, double z)
        {
            IPoint point = new PointClass();
            point.PutCoords(x, y);
            point.Z = z;
            return point;
        }
    }
}
