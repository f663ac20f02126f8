// Stand-in for ArcGIS's Engine controls and hook helpers (ArcGIS is a host program and is not
// on these machines): the map, scene and globe controls, and the helpers that resolve a hook,
// a desktop application or a control, to its view.
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.GlobeCore;

namespace ESRI.ArcGIS.Controls
{
    public enum esriHookHelperEvents
    {
        esriHookHelperActiveViewChanged
    }

    public delegate void IHookHelperEvents_OnHookUpdatedEventHandler(esriHookHelperEvents hookEvent);

    public interface IHookHelperEvents_Event
    {
        event IHookHelperEvents_OnHookUpdatedEventHandler OnHookUpdated;
    }

    public interface IMapControl
    {
        IActiveView ActiveView { get; set; }
        IMap Map { get; }
    }

    public interface ISceneControl
    {
        IScene Scene { get; }
    }

    public interface IGlobeControl
    {
        IGlobe Globe { get; }
    }

    public class MapControlClass : MapHost, IMapControl
    {
        public IMap Map => FocusMap;
    }

    public class SceneControlClass : ISceneControl
    {
        public IScene Scene { get; } = new SceneClass();
    }

    public class GlobeControlClass : IGlobeControl
    {
        public IGlobe Globe { get; } = new GlobeClass();
    }

    public interface IHookHelper
    {
        object Hook { get; set; }
        IActiveView ActiveView { get; }
        IMap FocusMap { get; }
    }

    /// <summary>Resolves a map application or map control, and tells when its active view is replaced.</summary>
    public class HookHelperClass : IHookHelper, IHookHelperEvents_Event
    {
        private object m_hook;
        private MapHost m_host;

        public event IHookHelperEvents_OnHookUpdatedEventHandler OnHookUpdated;

        public object Hook
        {
            get { return m_hook; }
            set
            {
                if (m_host != null)
                    m_host.ActiveViewChanged -= ActiveViewChanged;
                m_hook = value;
                // Only an application whose document is a MapHost, or a MapHost itself, resolves
                // here, and any other hook leaves ActiveView and FocusMap null. The library's hook
                // helper also resolves hooks such as a toolbar or page layout control.
                m_host = (value as IApplication)?.Document as MapHost ?? value as MapHost;
                if (m_host != null)
                    m_host.ActiveViewChanged += ActiveViewChanged;
            }
        }

        public IActiveView ActiveView => m_host?.ActiveView;
        public IMap FocusMap => m_host?.FocusMap;

        private void ActiveViewChanged()
        {
            OnHookUpdated?.Invoke(esriHookHelperEvents.esriHookHelperActiveViewChanged);
        }
    }

    public interface ISceneHookHelper
    {
        object Hook { get; set; }
        IScene Scene { get; }
        ISceneGraph SceneGraph { get; }
        ISceneViewer ActiveViewer { get; }
        ICamera Camera { get; }
    }

    public class SceneHookHelperClass : ISceneHookHelper
    {
        public object Hook { get; set; }
        public IScene Scene => ((Hook as IApplication)?.Document as ISxDocument)?.Scene ?? (Hook as ISceneControl)?.Scene;
        public ISceneGraph SceneGraph => Scene?.SceneGraph;
        public ISceneViewer ActiveViewer => SceneGraph?.ActiveViewer;
        public ICamera Camera => ActiveViewer?.Camera;
    }

    public interface IGlobeHookHelper
    {
        object Hook { get; set; }
        IGlobe Globe { get; }
        IGlobeDisplay GlobeDisplay { get; }
        ISceneViewer ActiveViewer { get; }
        ICamera Camera { get; }
    }

    public class GlobeHookHelperClass : IGlobeHookHelper
    {
        public object Hook { get; set; }
        public IGlobe Globe => ((Hook as IApplication)?.Document as IGMxDocument)?.Globe ?? (Hook as IGlobeControl)?.Globe;
        public IGlobeDisplay GlobeDisplay => Globe?.GlobeDisplay;
        public ISceneViewer ActiveViewer => GlobeDisplay?.ActiveViewer;
        public ICamera Camera => ActiveViewer?.Camera;
    }
}
