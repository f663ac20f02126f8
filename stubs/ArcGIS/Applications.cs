// Stand-in for ArcGIS's three desktop applications, map, scene and globe, and their documents
// (ArcGIS is a host program and is not on these machines): each application holds one document
// with its command bars, its view, and a NewDocument event that the host raises.
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.GlobeCore;

namespace ESRI.ArcGIS.ArcMapUI
{
    public delegate void IDocumentEvents_NewDocumentEventHandler();

    public interface IDocumentEvents_Event
    {
        event IDocumentEvents_NewDocumentEventHandler NewDocument;
    }

    public interface IMxApplication
    {
    }

    public interface IMxDocument
    {
        IActiveView ActiveView { get; set; }
        IMap FocusMap { get; }
    }

    public class MxDocumentClass : MapHost, IDocument, IMxDocument, IDocumentEvents_Event
    {
        public ICommandBars CommandBars { get; } = new CommandBarsClass();
        public event IDocumentEvents_NewDocumentEventHandler NewDocument;
        /// <summary>
        /// The library's documents have no such method, because there the application raises
        /// NewDocument itself when a document is created or opened. Here a caller must invoke it.
        /// </summary>
        public void RaiseNewDocument() => NewDocument?.Invoke();
    }

    public class MxApplicationClass : IApplication, IMxApplication
    {
        public IDocument Document { get; } = new MxDocumentClass();
    }
}

namespace ESRI.ArcGIS.ArcScene
{
    public delegate void ISxDocumentEvents_NewDocumentEventHandler();

    public interface ISxDocumentEvents_Event
    {
        event ISxDocumentEvents_NewDocumentEventHandler NewDocument;
    }

    public interface ISxApplication
    {
    }

    public interface ISxDocument
    {
        IScene Scene { get; }
    }

    public class SxDocumentClass : IDocument, ISxDocument, ISxDocumentEvents_Event
    {
        public IScene Scene { get; } = new SceneClass();
        public ICommandBars CommandBars { get; } = new CommandBarsClass();
        public event ISxDocumentEvents_NewDocumentEventHandler NewDocument;
        public void RaiseNewDocument() => NewDocument?.Invoke();
    }

    public class SxApplicationClass : IApplication, ISxApplication
    {
        public IDocument Document { get; } = new SxDocumentClass();
    }
}

namespace ESRI.ArcGIS.ArcGlobe
{
    public delegate void IGMxDocumentEvents_NewDocumentEventHandler();

    public interface IGMxDocumentEvents_Event
    {
        event IGMxDocumentEvents_NewDocumentEventHandler NewDocument;
    }

    public interface IGMxApplication
    {
    }

    public interface IGMxDocument
    {
        IGlobe Globe { get; }
    }

    public class GMxDocumentClass : IDocument, IGMxDocument, IGMxDocumentEvents_Event
    {
        public IGlobe Globe { get; } = new GlobeClass();
        public ICommandBars CommandBars { get; } = new CommandBarsClass();
        public event IGMxDocumentEvents_NewDocumentEventHandler NewDocument;
        public void RaiseNewDocument() => NewDocument?.Invoke();
    }

    public class GMxApplicationClass : IApplication, IGMxApplication
    {
        public IDocument Document { get; } = new GMxDocumentClass();
    }
}
