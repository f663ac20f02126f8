// Stand-in for ArcGIS's mapping library (ArcGIS is a host program and is not on these
// machines): a map that is its own active view, with its extent kept by the screen display's
// transformation, and layers that only have an extent.
using System;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public delegate void IActiveViewEvents_ContentsChangedEventHandler();

    public interface IActiveViewEvents_Event
    {
        event IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
    }

    public interface IMap
    {
    }

    public interface IDynamicMap
    {
        bool DynamicMapEnabled { get; set; }
    }

    public interface IActiveView
    {
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; set; }
        IScreenDisplay ScreenDisplay { get; }
        IMap FocusMap { get; }
        void Refresh();
    }

    public interface ILayer
    {
        IEnvelope AreaOfInterest { get; }
    }

    public class LayerClass : ILayer
    {
        public IEnvelope AreaOfInterest { get; set; }
    }

    /// <summary>A map, which is also its own active view (the data view).</summary>
    public class MapClass : IMap, IActiveView, IDynamicMap
    {
        private IEnvelope m_fullExtent = new EnvelopeClass();

        public IScreenDisplay ScreenDisplay { get; } = new ScreenDisplayClass();
        public IMap FocusMap => this;
        public bool DynamicMapEnabled { get; set; }

        public IEnvelope Extent
        {
            get { return ScreenDisplay.DisplayTransformation.VisibleBounds; }
            set { ScreenDisplay.DisplayTransformation.VisibleBounds = value; }
        }

        public IEnvelope FullExtent
        {
            get { return EnvelopeClass.Copy(m_fullExtent); }
            set { m_fullExtent = EnvelopeClass.Copy(value); }
        }

        /// <summary>The stand-in draws nothing.</summary>
        public void Refresh()
        {
        }
    }

    /// <summary>
    /// What the stand-in's map hosts (the map document and the map control) share: a focus
    /// map, the active view that a hook helper resolves, and a signal when that view is replaced.
    /// </summary>
    public class MapHost
    {
        private IActiveView m_activeView;

        public MapHost()
        {
            FocusMap = new MapClass();
            m_activeView = (IActiveView)FocusMap;
        }

        public IMap FocusMap { get; }
        public event Action ActiveViewChanged;

        public IActiveView ActiveView
        {
            get { return m_activeView; }
            set
            {
                m_activeView = value;
                ActiveViewChanged?.Invoke();
            }
        }
    }
}
