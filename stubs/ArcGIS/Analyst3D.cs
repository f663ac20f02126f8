// Stand-in for ArcGIS's 3D library (ArcGIS is a host program and is not on these machines): a
// scene of layers with its scene graph, viewer and camera. Nothing is drawn, but the camera
// keeps observer, target and roll and derives its up direction from them, since the scene
// navigation is judged by the camera it leaves.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Analyst3D
{
    public interface IScene
    {
        int LayerCount { get; }
        ISceneGraph SceneGraph { get; }
        /// <summary>The extent of all layers, or null in an empty scene.</summary>
        IEnvelope Extent { get; }
        void AddLayer(ILayer layer, bool autoArrange);
    }

    public interface ISceneGraph
    {
        IEnvelope Extent { get; }
        bool IsNavigating { get; set; }
        ISceneViewer ActiveViewer { get; }
    }

    public interface ISceneViewer
    {
        ICamera Camera { get; set; }
        void Redraw(bool fullRedraw);
    }

    public interface ICamera
    {
        IPoint Observer { get; set; }
        IPoint Target { get; set; }
        /// <summary>Perpendicular to the sight line, turned about it by the roll angle.</summary>
        IVector3D UpDirection { get; }
        double ViewingDistance { get; }
        /// <summary>Degrees.</summary>
        double RollAngle { get; set; }
        /// <summary>Turns the sight line about the vertical through the observer, in radians.</summary>
        void HTurnAround(double dAzimuth);
        void Apply();
        /// <summary>Looks at the envelope, or at the scene's extent when it is null.</summary>
        void SetDefaultsMBB(IEnvelope extent);
        void QueryDistanceToSphere(IPoint center, double radius, ref double distance);
    }

    public class SceneClass : IScene, IActiveViewEvents_Event
    {
        private readonly List<ILayer> m_layers = new List<ILayer>();

        public SceneClass() : this(new CameraClass())
        {
        }

        protected SceneClass(CameraClass camera)
        {
            camera.Scene = this;
            SceneGraph = new SceneGraphClass(this, camera);
        }

        public event IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
        public int LayerCount => m_layers.Count;
        public ISceneGraph SceneGraph { get; }

        public IEnvelope Extent
        {
            get
            {
                if (m_layers.Count == 0)
                    return null;
                EnvelopeClass extent = EnvelopeClass.Copy(m_layers[0].AreaOfInterest);
                foreach (ILayer layer in m_layers)
                {
                    IEnvelope area = layer.AreaOfInterest;
                    extent.PutCoords(Math.Min(extent.XMin, area.XMin), Math.Min(extent.YMin, area.YMin),
                        Math.Max(extent.XMax, area.XMax), Math.Max(extent.YMax, area.YMax));
                    extent.ZMin = Math.Min(extent.ZMin, area.ZMin);
                    extent.ZMax = Math.Max(extent.ZMax, area.ZMax);
                }
                return extent;
            }
        }

        public void AddLayer(ILayer layer, bool autoArrange)
        {
            m_layers.Add(layer);
            ContentsChanged?.Invoke();
        }
    }

    /// <summary>The scene graph, which is also the scene's screen display.</summary>
    public class SceneGraphClass : ScreenDisplayClass, ISceneGraph
    {
        private readonly IScene m_scene;

        public SceneGraphClass(IScene scene, ICamera camera)
        {
            m_scene = scene;
            ActiveViewer = new SceneViewerClass { Camera = camera };
        }

        public IEnvelope Extent => m_scene.Extent;
        public bool IsNavigating { get; set; }
        public ISceneViewer ActiveViewer { get; }
    }

    public class SceneViewerClass : ISceneViewer
    {
        public ICamera Camera { get; set; }

        /// <summary>The stand-in draws nothing.</summary>
        public void Redraw(bool fullRedraw)
        {
        }
    }

    public class CameraClass : ICamera
    {
        private IPoint m_observer = PointClass.Make(0, -2, 1);
        private IPoint m_target = PointClass.Make(0, 0, 0);

        internal IScene Scene { get; set; }

        public IPoint Observer
        {
            get { return PointClass.Make(m_observer.X, m_observer.Y, m_observer.Z); }
            set { m_observer = PointClass.Make(value.X, value.Y, value.Z); }
        }

        public IPoint Target
        {
            get { return PointClass.Make(m_target.X, m_target.Y, m_target.Z); }
            set { m_target = PointClass.Make(value.X, value.Y, value.Z); }
        }

        public double RollAngle { get; set; }
        public double ViewingDistance => Sight.Magnitude;

        private Vector3DClass Sight
        {
            get
            {
                Vector3DClass sight = new Vector3DClass();
                sight.ConstructDifference(m_target, m_observer);
                return sight;
            }
        }

        /// <summary>The direction that is up where the observer stands.</summary>
        protected virtual Vector3DClass Vertical => Vector3DClass.Make(0, 0, 1);
        /// <summary>Up on the screen when looking along the vertical.</summary>
        protected virtual Vector3DClass Fallback => Vector3DClass.Make(0, 1, 0);

        public IVector3D UpDirection
        {
            get
            {
                Vector3DClass sight = Sight;
                sight.Normalize();
                Vector3DClass up = Perpendicular(Vertical, sight);
                if (up.Magnitude < 1e-9)
                    up = Perpendicular(Fallback, sight);
                up.Normalize();
                if (sight.Magnitude > 0)
                    up.Rotate(RollAngle * Math.PI / 180, sight);
                return up;
            }
        }

        private static Vector3DClass Perpendicular(Vector3DClass v, Vector3DClass unit)
        {
            double dot = v.XComponent * unit.XComponent + v.YComponent * unit.YComponent + v.ZComponent * unit.ZComponent;
            return Vector3DClass.Make(v.XComponent - dot * unit.XComponent, v.YComponent - dot * unit.YComponent,
                v.ZComponent - dot * unit.ZComponent);
        }

        public void HTurnAround(double dAzimuth)
        {
            Vector3DClass sight = Sight;
            sight.Rotate(dAzimuth, Vertical);
            m_target = PointClass.Make(m_observer.X + sight.XComponent, m_observer.Y + sight.YComponent,
                m_observer.Z + sight.ZComponent);
        }

        /// <summary>The stand-in's camera changes take effect at once.</summary>
        public void Apply()
        {
        }

        /// <summary>Looks from the south, 30 degrees down, from twice the extent's diagonal.</summary>
        public void SetDefaultsMBB(IEnvelope extent)
        {
            extent = extent ?? Scene?.Extent;
            if (extent == null)
                return;
            double distance = 2 * Math.Max(1, Math.Sqrt(extent.Width * extent.Width + extent.Height * extent.Height
                + extent.Depth * extent.Depth));
            m_target = PointClass.Make((extent.XMin + extent.XMax) / 2, (extent.YMin + extent.YMax) / 2,
                (extent.ZMin + extent.ZMax) / 2);
            m_observer = PointClass.Make(m_target.X, m_target.Y - distance * Math.Cos(Math.PI / 6),
                m_target.Z + distance * Math.Sin(Math.PI / 6));
            RollAngle = 0;
        }

        public void QueryDistanceToSphere(IPoint center, double radius, ref double distance)
        {
            distance = Math.Sqrt(Math.Pow(m_observer.X - center.X, 2) + Math.Pow(m_observer.Y - center.Y, 2)
                + Math.Pow(m_observer.Z - center.Z, 2)) - radius;
        }
    }
}
