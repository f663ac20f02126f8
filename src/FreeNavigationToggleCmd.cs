using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.Controls;

using TDx.TDxInput;
namespace ArcGIS3DxWare
{
    /// <summary>
    /// Summary description for FreeNavigationToggleCmd.
    /// </summary>
    [Guid("67484d27-6002-49bf-8182-bb889284c4b2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ArcGIS3DxWare.FreeNavigationToggleCmd")]
    public sealed class FreeNavigationToggleCmd : BaseCommand
    {
        /// <summary>
        /// Stays null unless the hook is a globe application or globe control with an active
        /// viewer, which keeps the command disabled.
        /// </summary>
        private IGlobeHookHelper m_globeHookHelper;
        #region COM Registration Function(s)
        [ComVisible(false)]
        [ComRegisterFunction]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComVisible(false)]
        [ComUnregisterFunction]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// Registers the class in the globe application's and the engine controls' command
        /// categories so both can list it.
        /// </summary>
        static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces produce literal braces, giving a key such as
            // CLSID\{67484d27-...}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GMxCommands.Register(regKey);
            ControlsCommands.Register(regKey);
        }

        static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            GMxCommands.Unregister(regKey);
            ControlsCommands.Unregister(regKey);
        }

        #endregion

        public FreeNavigationToggleCmd()
        {
            base.m_category = "dravaNo" ; 
            base.m_caption = "Free Navigation Toggle"; 
            base.m_message = "Free Navigation Toggle";
            base.m_toolTip = "Free Navigation Toggle";
            base.m_name = "FreeNavigationToggleCmd";

            try
            {
                // The icon is an embedded resource named after the class,
                // "FreeNavigationToggleCmd.bmp", so renaming the class means renaming the
                // resource.
                string bitmapResourceName = GetType().Name + ".bmp";
                base.m_bitmap = new Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                // A missing bitmap is only traced; the command still loads, just without an icon.
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;

            // Any other kind of hook skips this block, leaves the helper null and ends up disabled
            // below.
            if (hook is IGMxApplication || hook is IGlobeControl)
            {
                m_globeHookHelper = new GlobeHookHelperClass();
                m_globeHookHelper.Hook = hook;
                if (m_globeHookHelper.ActiveViewer == null)
                {
                    m_globeHookHelper = null;
                    if (m_globeHookHelper == null)
                        this.m_enabled = false;
                    else
                        this.m_enabled = true;
                    return;
                }
            }

            if (m_globeHookHelper == null)
                this.m_enabled = false;
            else
                this.m_enabled = true;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            //Free Navigation Toggle
            SpaceDeviceEnvClass.FreeNavigationMode = (!SpaceDeviceEnvClass.FreeNavigationMode);
        }

        // Overridden property against a command, which can be be used to check it in.
        public override bool Checked 
        {      
            //To set the toggle button ON/OFF according to the underlying flag value.
            get
            {
                // Reads the same flag that OnClick flips, so the button's pressed state always
                // matches the current mode.
                return SpaceDeviceEnvClass.FreeNavigationMode;
 
            } 
        }
        #endregion
    }
}
