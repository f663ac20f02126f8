using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Runtime.InteropServices;
using System.Configuration.Install;

namespace ArcGIS3DxWare
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ArcGIS3DxWareInstaller : Installer
    {
        /// <summary>
        /// Required by designer
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArcGIS3DxWareInstaller()
        {
            InitializeComponent();
        }
        /// <summary>
        ///  Perform the rest of cleanup in Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
               components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region Override functions
        public override void Install(IDictionary stateSaver)
        {
            // Always call the base
            base.Install(stateSaver);

            // now do our registration work
            RegistrationServices regsrv = new RegistrationServices();
            // SetCodeBase records the assembly's file path in the COM registration, so COM can
            // load it from where it is installed.
            regsrv.RegisterAssembly(this.GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase);
        }

        public override void Uninstall(IDictionary savedState)
        {
            // Always call the base
            base.Uninstall(savedState);

            // now unregister our hard work
            RegistrationServices regsrv = new RegistrationServices();
            // This removes the COM registration that Install added.
            regsrv.UnregisterAssembly(this.GetType().Assembly);
        }
        #endregion
    }
}
