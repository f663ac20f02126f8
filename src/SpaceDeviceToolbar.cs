/*
 * Defines a toolbar that also implements IExtension, registered in the ArcMap, ArcGlobe and
 * ArcScene command bar and extension categories and in the Controls toolbars. Its only item is the
 * command with ProgID ArcGIS3DxWare.SpaceDeviceCmd. The event, application and document fields
 * start null or unassigned, and SpaceDeviceToolbar_NewDocument reads m_document, so that field
 * must be assigned before the method runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.esriSystem;

namespace ArcGIS3DxWare
{
    /// <summary>
    /// Summary description for SpaceDevice toolbar.
    /// </summary>
    [Guid("c23af94e-b9fe-48da-8e91-2abf53d9fe09")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ArcGIS3DxWare.SpaceDeviceToolbar")]
    public sealed partial class SpaceDeviceToolbar : BaseToolbar, IExtension
    {
        IDocumentEvents_Event m_MxDocEvents = null; // ArcMap event interface
        IGMxDocumentEvents_Event m_GMxDocEvents = null; // ArcGlobe event interface
        ISxDocumentEvents_Event m_SxDocEvents = null; // ArcScene event interface
        IApplication m_application;
        IDocument m_document = null;

        #region Class Factory Component Registration
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces in the format string produce literal braces, giving
            // HKEY_CLASSES_ROOT\CLSID\{guid} for this class's Guid attribute; each category
            // registrar records the class under that key.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GMxCommandBars.Register(regKey);
            GMxExtensions.Register(regKey);
            MxCommandBars.Register(regKey);
            MxExtension.Register(regKey);
            SxCommandBars.Register(regKey);
            SxExtensions.Register(regKey);
            ControlsToolbars.Register(regKey);
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            // Removes the class from the same seven categories that registration adds it to, so
            // both lists must be changed together.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GMxCommandBars.Unregister(regKey);
            GMxExtensions.Unregister(regKey);
            MxCommandBars.Unregister(regKey);
            MxExtension.Unregister(regKey);
            SxCommandBars.Unregister(regKey);
            SxExtensions.Unregister(regKey);
            ControlsToolbars.Unregister(regKey);
        }

        #endregion
        #endregion
 

        public SpaceDeviceToolbar()
        {
            // The item is named by ProgID, so the toolbar can show it only if a command is
            // registered under ArcGIS3DxWare.SpaceDeviceCmd.
            AddItem("ArcGIS3DxWare.SpaceDeviceCmd");
        }

        public override string Caption
        {
            get { return "Space Device Control"; }
        }
        public override string Name
        {
            get { return "SpaceDeviceToolbar"; }
        }
        /// <summary>
        /// Through the IExtension interface the name is the caption text, while the toolbar's own
        /// Name stays SpaceDeviceToolbar.
        /// </summary>
        string IExtension.Name
        {
            get { return "Space Device Control"; }
        }  

        private void SpaceDeviceToolbar_NewDocument()
        {
           // The UID value matches the class's Guid attribute, so the search looks for this
           // toolbar itself.
           UID SpaceDeviceUID = new UIDClass();
            SpaceDeviceUID.Value = "{c23af94e-b9fe-48da-8e91-2abf53d9fe09}";

            // Reading CommandBars throws a NullReferenceException if m_document has not been
            // assigned.
            ICommandBars document_command_bars = m_document.CommandBars;

            // Searches the document's command bars for this toolbar's UID, with both Boolean
            // arguments false.
            ICommandItem pItem2 = document_command_bars.Find(SpaceDeviceUID, false, false);
            
      }
    }
}
