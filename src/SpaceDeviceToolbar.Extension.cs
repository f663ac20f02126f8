/*
 * Ties the toolbar extension to the host's document. Startup keeps the application and its
 * document, then subscribes a single NewDocument handler through the events interface that matches
 * the application's kind. Shutdown removes that handler and clears every reference Startup set.
 * Calling Shutdown again, or without Startup, does nothing, because each removal is guarded by a
 * null check and the fields are then cleared.
 */
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Framework;

namespace ArcGIS3DxWare
{
    public sealed partial class SpaceDeviceToolbar
    {
        #region IExtension Members

        /// <summary>
        /// Takes the application and its document, and follows the document's NewDocument event
        /// </summary>
        /// <param name="initializationData">The application that loads the extension</param>
        public void Startup(ref object initializationData)
        {
            m_application = initializationData as IApplication;
            // If the argument is not an IApplication, every field stays null and no handler is
            // subscribed.
            if (m_application == null)
                return;
            m_document = m_application.Document;

            // These branches are exclusive, so at most one of the three event fields is ever set,
            // and Shutdown finds at most one to undo.
            if (m_application is IMxApplication)
            {
                // The cast uses as, so a document that lacks this events interface leaves the
                // field null and the next line throws NullReferenceException.
                m_MxDocEvents = m_document as IDocumentEvents_Event;
                m_MxDocEvents.NewDocument += new IDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            }
            else if (m_application is ISxApplication)
            {
                m_SxDocEvents = m_document as ISxDocumentEvents_Event;
                m_SxDocEvents.NewDocument += new ISxDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            }
            else if (m_application is IGMxApplication)
            {
                m_GMxDocEvents = m_document as IGMxDocumentEvents_Event;
                m_GMxDocEvents.NewDocument += new IGMxDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            }
        }

        /// <summary>
        /// Stops following the document's NewDocument event
        /// </summary>
        public void Shutdown()
        {
            if (m_MxDocEvents != null)
                m_MxDocEvents.NewDocument -= new IDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            if (m_SxDocEvents != null)
                m_SxDocEvents.NewDocument -= new ISxDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            if (m_GMxDocEvents != null)
                m_GMxDocEvents.NewDocument -= new IGMxDocumentEvents_NewDocumentEventHandler(SpaceDeviceToolbar_NewDocument);
            m_MxDocEvents = null;
            m_SxDocEvents = null;
            m_GMxDocEvents = null;
            m_document = null;
            m_application = null;
        }

        #endregion
    }
}
