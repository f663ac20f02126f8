// Stand-in for ArcGIS's globe library (ArcGIS is a host program and is not on these machines):
// a globe (a scene) with its display and camera. Nothing is drawn and there is no terrain, but
// the camera converts for real between x, y, z in globe radii about the centre and latitude,
// longitude and altitude in kilometres, since the globe navigation is judged by the camera it
// leaves.
using System;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.GlobeCore
{
    public enum esriGlobeCameraOrientationMode
    {
        esriGlobeCameraOrientationGlobal,
        esriGlobeCameraOrientationLocal
    }

    public enum esriGlobeNavigationType
    {
        esriGlobeNavigationAttached,
        esriGlobeNavigationFree,
        esriGlobeNavigationPan,
        esriGlobeNavigationOrbit
    }

    public interface IGlobe
    {
        IGlobeDisplay GlobeDisplay { get; }
    }

    public interface IGlobeDisplay
    {
        bool IsNavigating { get; set; }
        ISceneViewer ActiveViewer { get; }
        void SuspendTileFetch();
        void ResumeTileFetch();
        /// <summary>The surface's height in metres at a longitude and latitude.</summary>
        void GetSurfaceElevation(double longitude, double latitude, bool maxResolution, ref double elevation);
    }

    public interface IGlobeDisplayRendering
    {
        /// <summary>Metres.</summary>
        double GlobeRadius { get; }
    }

    public interface IGlobeCamera
    {
        esriGlobeCameraOrientationMode OrientationMode { get; set; }
        esriGlobeNavigationType NavigationType { get; set; }
        void GetObserverLatLonAlt(ref double latitude, ref double longitude, ref double altitudeKilometres);
        void SetObserverLatLonAlt(double latitude, double longitude, double altitudeKilometres);
        void GetTargetLatLonAlt(ref double latitude, ref double longitude, ref double altitudeKilometres);
        void SetTargetLatLonAlt(double latitude, double longitude, double altitudeKilometres);
    }

    public interface IGlobeViewUtil
    {
        double ScalingDistance { get; }
        void SetTargetAtCenter();
    }

    public class GlobeClass : SceneClass, IGlobe
    {
        public GlobeClass() : base(new GlobeCameraClass())
        {
            GlobeDisplay = new GlobeDisplayClass(this);
        }

        public IGlobeDisplay GlobeDisplay { get; }
    }

    public class GlobeDisplayClass : IGlobeDisplay, IGlobeDisplayRendering
    {
        internal const double RadiusMetres = 6378137;
        private readonly IScene m_globe;

        public GlobeDisplayClass(IScene globe)
        {
            m_globe = globe;
        }

        public bool IsNavigating { get; set; }
        public bool TileFetchSuspended { get; private set; }
        public ISceneViewer ActiveViewer => m_globe.SceneGraph.ActiveViewer;
        public double GlobeRadius => RadiusMetres;

        public void SuspendTileFetch()
        {
            TileFetchSuspended = true;
        }

        public void ResumeTileFetch()
        {
            TileFetchSuspended = false;
        }

        /// <summary>The stand-in's globe has no terrain: the surface is at 0 everywhere.</summary>
        public void GetSurfaceElevation(double longitude, double latitude, bool maxResolution, ref double elevation)
        {
            elevation = 0;
        }
    }

    /// <summary>Starts in global mode, two radii above latitude 0, longitude 0, looking at the centre.</summary>
    public class GlobeCameraClass : CameraClass, IGlobeCamera, IGlobeViewUtil
    {
        private const double RadiusKilometres = GlobeDisplayClass.RadiusMetres / 1000;

        public GlobeCameraClass()
        {
            Observer = PointClass.Make(3, 0, 0);
            Target = PointClass.Make(0, 0, 0);
        }

        public esriGlobeCameraOrientationMode OrientationMode { get; set; }
        public esriGlobeNavigationType NavigationType { get; set; }
        public double ScalingDistance => ViewingDistance;

        /// <summary>Up is away from the centre; looking at the centre, north is up.</summary>
        protected override Vector3DClass Vertical
        {
            get
            {
                IPoint observer = Observer;
                return Vector3DClass.Make(observer.X, observer.Y, observer.Z);
            }
        }

        protected override Vector3DClass Fallback => Vector3DClass.Make(0, 0, 1);

        public void SetTargetAtCenter()
        {
            Target = PointClass.Make(0, 0, 0);
        }

        public void GetObserverLatLonAlt(ref double latitude, ref double longitude, ref double altitudeKilometres)
        {
            ToLatLonAlt(Observer, ref latitude, ref longitude, ref altitudeKilometres);
        }

        public void SetObserverLatLonAlt(double latitude, double longitude, double altitudeKilometres)
        {
            Observer = FromLatLonAlt(latitude, longitude, altitudeKilometres);
        }

        public void GetTargetLatLonAlt(ref double latitude, ref double longitude, ref double altitudeKilometres)
        {
            ToLatLonAlt(Target, ref latitude, ref longitude, ref altitudeKilometres);
        }

        public void SetTargetLatLonAlt(double latitude, double longitude, double altitudeKilometres)
        {
            Target = FromLatLonAlt(latitude, longitude, altitudeKilometres);
        }

        private static void ToLatLonAlt(IPoint point, ref double latitude, ref double longitude, ref double altitudeKilometres)
        {
            double horizontal = Math.Sqrt(point.X * point.X + point.Y * point.Y);
            latitude = Math.Atan2(point.Z, horizontal) * 180 / Math.PI;
            longitude = Math.Atan2(point.Y, point.X) * 180 / Math.PI;
            altitudeKilometres = (Math.Sqrt(horizontal * horizontal + point.Z * point.Z) - 1) * RadiusKilometres;
        }

        private static IPoint FromLatLonAlt(double latitude, double longitude, double altitudeKilometres)
        {
            double radius = 1 + altitudeKilometres / RadiusKilometres;
            double lat = latitude * Math.PI / 180, lon = longitude * Math.PI / 180;
            return PointClass.Make(radius * Math.Cos(lat) * Math.Cos(lon), radius * Math.Cos(lat) * Math.Sin(lon),
                radius * Math.Sin(lat));
        }
    }
}
