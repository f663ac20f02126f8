using System;
using System.Drawing;
using System.Runtime.InteropServices;
using stdole;

using System.Diagnostics;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

using WORD = System.Int16;
using BOOL = System.Int32;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GlobeCore;
using ESRI.ArcGIS.SystemUI;

using ESRI.ArcGIS.Controls;
using TDx;


namespace ArcGIS3DxWare
{
	/// <summary>
	/// A command that implements the 3Dconnexion SpaceMouse
	/// navigation tool for ArcGIS
	/// </summary>
	[Guid("058dd1bf-06e0-4d0d-8fb9-5d3bff0768cf")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("ArcGIS3DxWare.SpaceDeviceCmd")]
	public sealed partial class SpaceDeviceCmd : BaseCommand, IDisposable
	{
		// hook to ArcGlobe
		private IGlobeHookHelper m_globeHookHelper;
		// hook to ArcScene
		private ISceneHookHelper m_sceneHookHelper;
		// hook to ArcMap
		private IHookHelper m_hookHelper;

		/// <summary>
		/// AppType
		/// </summary>
		private enum AppType
		{
			Unknown = -1,
			ArcMap = 0,
			DynamicDisplay = 1,
			ArcScene = 2,
			ArcGlobe = 3,
		}
		// An AppType variable that says what type of app currently hooked
		private AppType m_appType = AppType.Unknown;
		// Determines if Device Settings form is visible or not
		private bool m_bShowForm = false;

		// A Device Settings form
		private SpaceDeviceSettingsForm m_deviceSettingsForm = new SpaceDeviceSettingsForm();


		// last draw time
		private int m_dwLastDraw = 0;

		// Device and specific event sinks
		private TDx.TDxInput.ISimpleDevice m_3DxDevice;
		private TDx.TDxInput._ISimpleDeviceEvents_Event m_3DxDeviceEvents;
		private TDx.TDxInput._ISensorEvents_Event m_sensorEvents;
		private TDx.TDxInput._IKeyboardEvents_Event m_keyboardEvents;

		private SceneNavigatorCls m_sceneNavigator;
		private MapNavigatorCls m_mapNavigator;
		private IPoint m_sphereCenter = new ESRI.ArcGIS.Geometry.PointClass();
		private IActiveViewEvents_Event m_activeViewEvents;
		private IHookHelperEvents_Event m_hookHelperEvents;

		#region Class Constructor
		public SpaceDeviceCmd()
		{
			base.m_category = "3DConnexion"; //localizable text
			base.m_caption = "SpaceNavigator";
			base.m_message = "SpaceNavigator";
			base.m_toolTip = "SpaceNavigator";//localizable text
			base.m_name = "SpaceNavigator"; //unique id, non-localizable (e.g. "MyCategory_MyCommand")
			try
			{
				// The bitmap is an embedded resource named after the class. A missing resource is
				// only traced, and the command has no icon.
				string bitmapResourceName = GetType().Name + ".bmp";
				base.m_bitmap = new Bitmap(GetType(), bitmapResourceName);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
			}
		}

		/// <summary>
		/// The finalizer passes false, so managed objects are not touched during finalization.
		/// </summary>
		~SpaceDeviceCmd()
		{
			Dispose(false);
		}

		void m_hookHelperEvents_OnHookUpdated(esriHookHelperEvents hookEvent)
		{
			// Reconnects when the hook changes, in case the device dropped.
			if (!this.m_3DxDevice.IsConnected)
				this.m_3DxDevice.Connect();
		}

		void m_activeViewEvents_ContentsChanged()
		{

			// Only recomputed once a scene navigator exists and a scene is hooked; ArcMap and
			// ArcGlobe keep the current factor.
			if (this.m_sceneNavigator == null)
				return;
			if(this.m_sceneHookHelper == null)
				return;
			IEnvelope extent = this.m_sceneHookHelper.SceneGraph.Extent;
			
			// Extent diagonal over all three axes, so translation speed scales with scene size.
			// For a 300 x 400 x 0 extent the diagonal is 500 and the factor becomes 2.5.
			double diag = Math.Sqrt((extent.Width * extent.Width) + (extent.Height * extent.Height) + (extent.Depth * extent.Depth));
			SpaceDeviceEnvClass.TranslationFactor = diag * 0.005; // sensitivity
		}
		#endregion

		#region Overridden Class Methods

		/// <summary>
		/// Occurs when this command is clicked
		/// </summary>
		public override void  OnClick()
		{
			// Connect to the newly added 3Dx Device
			if (!m_3DxDevice.IsConnected)
				m_3DxDevice.Connect();


			// Show device settings form for certain applications
			// NOTE: ========================================
			// * The device settings form allows to modify sensibility and just can be
			//   shown in 3D apps - ArcGlobe & ArcScene
			// * You could create a device settings form for 2D apps (ArcMap) modifing to suit
			// * =======================================
			if ((AppType.ArcGlobe == m_appType) || ( AppType.ArcScene == m_appType))
			{
				// Each click toggles the settings form, and Checked reflects this flag. In 2D the
				// flag is forced off.
				m_bShowForm = !m_bShowForm;
				m_deviceSettingsForm.Enabled = true;
				
				// Show settings form
				if(m_bShowForm)
				{
					m_deviceSettingsForm.Show();
					m_deviceSettingsForm.Visible = true;
				}
				// Hide settings form
				else
				{
					m_deviceSettingsForm.Hide();
					m_deviceSettingsForm.Visible = false;
				}
			}
			else
				m_bShowForm = false;
		}

		/// <summary>
		/// Returns whether the command is checked or not
		/// </summary>
		/// <returns>Checked state</returns>
		public override bool Checked
		{
			get
			{
				return m_bShowForm;
			}
		}

		/// <summary>
		/// Returns whether this command is enabled
		/// </summary>
		/// <returns>Enabled state</returns>
		public override bool Enabled
		{
			get
			{
				// Enabled depends only on whether a device object exists, not on whether it is
				// connected.
				return (!(m_3DxDevice is null));
			}
		}
		#endregion Overridden Class Methods

		#region COM Registration Function(s)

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
			// The registry key is the class GUID in braces under CLSID, shared by all four
			// category registrations.
			string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
			GMxCommands.Register(regKey);
			ControlsCommands.Register(regKey);
			MxCommands.Register(regKey);
			SxCommands.Register(regKey);
		}
		/// <summary>
		/// Required method for ArcGIS Component Category unregistration -
		/// Do not modify the contents of this method with the code editor.
		/// </summary>
		private static void ArcGISCategoryUnregistration(Type registerType)
		{
			string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
			GMxCommands.Unregister(regKey);
			ControlsCommands.Unregister(regKey);
			MxCommands.Unregister(regKey);
			SxCommands.Unregister(regKey);
		}

		#endregion
		#endregion

		#region Private Member Functions

		private void m_keyboardEvents_KeyUp(int keyCode)
		{
		}

		public void OffsetTargetFromEarthCenter()
		{
			// Nothing to do in global orientation mode
			IGlobeCamera camera = m_globeHookHelper.Camera as IGlobeCamera;
			if (camera.OrientationMode == esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal)
				return;

			ICamera rawCam = m_globeHookHelper.Camera;
			//// Compute North up vector
			IVector3D upVector = rawCam.UpDirection;

			IVector3D upCamVector = new Vector3DClass();
			upCamVector.ConstructDifference(rawCam.Target, rawCam.Observer);
			double magMainVector = upCamVector.Magnitude;
			upCamVector.Normalize();

			// Compute center of Earth upVector
			IVector3D centerUpVector = new Vector3DClass();
			centerUpVector.SetComponents(-rawCam.Observer.X, -rawCam.Observer.Y, -rawCam.Observer.Z);
			centerUpVector.Normalize();

			// Determine how much has rotated
			IVector3D cross1 = new Vector3DClass();
			cross1.ConstructCrossProduct((IVector) upCamVector, (IVector) centerUpVector);
			// asin of |a x b| / (|a||b|) gives the angle between the view direction and the
			// direction to the Earth's centre, folded into 0 to 90 degrees.
			double angleDegrees = SceneNavigatorCls.Rad2Deg(Math.Asin(cross1.Magnitude / ((upCamVector.Magnitude) * (centerUpVector.Magnitude))));

			// Do nothing if rotated beyond the limit
			if (Math.Abs(angleDegrees) > SpaceDeviceEnvClass.s_angleLimitDegrees)
				return;

			// Determine axis of rotation
			IVector3D cross2 = upCamVector.CrossProduct(upVector) as IVector3D;
			// The axis is still normalized when it is near zero; this only traces the case.
			if (cross2.Magnitude < 0.0001)
			{
				System.Diagnostics.Trace.WriteLine("Magnitude near zero");
			}
			cross2.Normalize();

			// Rotate 2.0 x Limit Degrees
			upCamVector.Rotate(SceneNavigatorCls.Deg2Rad(SpaceDeviceEnvClass.s_angleLimitDegrees * 2.0), cross2);

			// Scale vector to initial magnitude to avoid zooming while leveling
			upCamVector.Scale(magMainVector);

			// Update what was rotated
			IPoint observer = rawCam.Observer;
			IPoint target = rawCam.Target;

			target.X = observer.X + upCamVector.XComponent;
			target.Y = observer.Y + upCamVector.YComponent;
			target.Z = observer.Z + upCamVector.ZComponent;

			// New object of eye
			centerUpVector.SetComponents(observer.X, observer.Y, observer.Z);
			// New object of at
			IVector3D testAt = new Vector3DClass();
			testAt.SetComponents(target.X, target.Y, target.Z);
			// A target closer than one unit to the Earth's centre is pulled back to 80% of the
			// observer's distance beyond one unit. For an observer at magnitude 3, the view vector
			// becomes (3 - 1) * 0.8 = 1.6 long.
			if (testAt.Magnitude < 1.0)
			{
				upCamVector.Magnitude = (centerUpVector.Magnitude - 1.0) * 0.8;
				target.X = observer.X + upCamVector.XComponent;
				target.Y = observer.Y + upCamVector.YComponent;
				target.Z = observer.Z + upCamVector.ZComponent;
			}

			// Observer and target are assigned back so the camera picks up the changed points.
			rawCam.Observer = observer;
			rawCam.Target = target;
		}

		/// <summary>
		/// Switch ArcGlobe orientation mode to Local and if mode is currently Local
		/// switch orientation mode to Global
		/// </summary>
		private void SwitchGlobeOrientationMode()
		{
			IGlobeCamera camera = m_globeHookHelper.Camera as IGlobeCamera;
			// The observer position is captured before any mode change, because SetTargetAtCenter
			// can move the camera.
			double lat = 0, lon = 0, alt = 0;
			camera.GetObserverLatLonAlt(ref lat, ref lon, ref alt);

			double lat2 = 0, lon2 = 0, alt2 = 0;
			camera.GetTargetLatLonAlt(ref lat2, ref lon2, ref alt2);

			// Switch to local mode if currently in global mode
			if (camera.OrientationMode == esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal)
			{
				camera.OrientationMode = esriGlobeCameraOrientationMode.esriGlobeCameraOrientationLocal;
				camera.NavigationType = esriGlobeNavigationType.esriGlobeNavigationFree;
				// After entering local mode the target is tilted off the Earth's centre so the
				// view is not looking straight down.
				OffsetTargetFromEarthCenter();
				m_globeHookHelper.GlobeDisplay.ActiveViewer.Redraw(true); 
			}
			// Switch to global mode if currently in local mode
			else
			{
				// Navigation type is set to attached and the target centred before the mode
				// switches to global.
				camera.NavigationType = esriGlobeNavigationType.esriGlobeNavigationAttached;
				(camera as IGlobeViewUtil).SetTargetAtCenter();
				camera.OrientationMode = esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal;
				double surfaceElevation1 = 0;
				m_globeHookHelper.GlobeDisplay.GetSurfaceElevation(lon, lat, false, ref surfaceElevation1);
				// The elevation is divided by 1000 to compare with the observer altitude. The
				// altitude is raised only when it lies below the surface.
				if (alt < surfaceElevation1 / 1000)
				{
					alt = surfaceElevation1 / 1000; // need to be above the surface
				}
				camera.SetObserverLatLonAlt(lat, lon, alt); // orient down
				m_globeHookHelper.GlobeDisplay.ActiveViewer.Redraw(true);
			}
		}


		/// <summary>
		/// The KeyDown event occurs whenever the user presses a key on the device.
		/// </summary>
		private void m_keyboardEvents_KeyDown(int keyCode)
		{


			switch (keyCode)
			{
				// Go to max extent key
				case 31:
					switch (m_appType)
					{
						case AppType.ArcMap:
						case AppType.DynamicDisplay:
							m_hookHelper.ActiveView.Extent = m_hookHelper.ActiveView.FullExtent;
							m_hookHelper.ActiveView.Refresh();
							break;
						case AppType.ArcGlobe:
							// The current mode is restored after the switch, so this key only
							// resets altitude to 19000 at the same lat/lon.
							esriGlobeCameraOrientationMode myMode = (m_globeHookHelper.Camera as IGlobeCamera).OrientationMode;
							SwitchGlobeOrientationMode();
							double lastLat = 0, lastLon = 0, lastAlt = 0;
							(m_globeHookHelper.Camera as IGlobeCamera).GetObserverLatLonAlt(ref lastLat, ref lastLon, ref lastAlt);
							(m_globeHookHelper.Camera as IGlobeCamera).SetObserverLatLonAlt(lastLat, lastLon, 19000);
							(m_globeHookHelper.Camera as IGlobeCamera).OrientationMode = myMode;
							OffsetTargetFromEarthCenter();
							m_globeHookHelper.ActiveViewer.Redraw(true);
							break;
						case AppType.ArcScene:
							// The scene camera is reset before the display bounds are set to the
							// scene extent with a 10% margin.
							m_sceneHookHelper.Camera.SetDefaultsMBB(null);
							IEnvelope extent = m_sceneHookHelper.Scene.Extent;
							IDisplayTransformation displayTransform = (m_sceneHookHelper.SceneGraph as IScreenDisplay).DisplayTransformation;
							// Without a display transformation there is nothing to bound, so the
							// view is left unchanged.
							if (displayTransform == null)
								return;
							
							if (extent != null)
							{
								extent.Expand(1.1, 1.1, true);
								displayTransform.Bounds = extent;
							}
							(m_sceneHookHelper.SceneGraph as IScreenDisplay).DisplayTransformation = displayTransform;
							m_sceneHookHelper.ActiveViewer.Redraw(true);
							break;
						// not supported yet
						default:
							return;
					}
					break;
				// Change 2D options / globe orientation key
				case 2:
					switch (m_appType)
					{
						case AppType.ArcMap:
							// The app type is updated here, but the next sensor event re-reads it
							// from the map anyway.
							IDynamicMap dynamicMap = m_hookHelper.ActiveView.FocusMap as IDynamicMap;
							dynamicMap.DynamicMapEnabled = true;
							m_appType = AppType.DynamicDisplay;
							break;
						case AppType.DynamicDisplay:
							IDynamicMap staticMap = m_hookHelper.ActiveView.FocusMap as IDynamicMap;
							staticMap.DynamicMapEnabled = false;
							m_appType = AppType.ArcMap;
							break;
						case AppType.ArcGlobe:
							SwitchGlobeOrientationMode();
							break;
						default:
							// not supported yet
							return;
					}
					break;
			}
		}

		/// <summary>
		/// The SensorInput event occurs when a new sensor input is posted.
		/// </summary>
		private void m_sensorEvents_SensorInput()
		{
			// Get hooked application
			if (m_hookHelper != null)
			{
				if ((m_hookHelper.FocusMap as IDynamicMap).DynamicMapEnabled == true)
					m_appType = AppType.DynamicDisplay;
				else
					m_appType = AppType.ArcMap;
			}
				// ArcScene
			else if (m_sceneHookHelper != null)
				m_appType = AppType.ArcScene;
				// ArcGlobe
			else if (m_globeHookHelper != null)
				m_appType = AppType.ArcGlobe;
			else
			{
				// With nothing hooked, no sensor values are read and no view is moved.
				m_appType = AppType.Unknown;
				return;  // Nothing hooked...returning
			}

			// Get Sensor information

			// The Sensor's rotation component, which represents how the user intends to rotate
			TDx.TDxInput.ISensor sensor = m_3DxDevice.Sensor;
			TDx.TDxInput.IAngleAxis rotation = sensor.Rotation;

			// The Sensor's translation property, which represent how the user intends to translate 
			// the SpaceNavigator
			TDx.TDxInput.IVector3D translation = m_3DxDevice.Sensor.Translation;

			// Time elapsed since the last sensor input, relative to the sensor period
			int now = MPWin32Cls.GetTickCount();
			if (m_dwLastDraw != 0)
			{
				double period = sensor.Period;
				// timeFactor is computed but not used. Skipping the first event avoids measuring
				// from a zero tick count.
				double timeFactor = (now - m_dwLastDraw) / period;
			}
			m_dwLastDraw = now;

			// Navigate the device by type of application its hooked on
			switch (m_appType)
			{
				#region AppType.ArcGlobe
				case AppType.ArcGlobe: // Navigate the Globe
					m_sceneNavigator.SceneViewer = m_globeHookHelper.ActiveViewer;
					m_sceneNavigator.Scene = m_globeHookHelper.Globe as IScene;
					double cameraDistance = (m_globeHookHelper.Camera as IGlobeViewUtil).ScalingDistance;
					double distanceToSphere = 1;

					// Distance to the sphere is clamped into (0, 1]: NaN or anything at or below
					// 1e-6 becomes 1e-7, and values above 1 become 1. Translation therefore slows
					// as the camera nears the globe and never reaches zero or goes negative.
					m_globeHookHelper.Camera.QueryDistanceToSphere(m_sphereCenter, 1, ref distanceToSphere);
					if (double.IsNaN(distanceToSphere) || (distanceToSphere <= 1e-006))
						distanceToSphere = 1e-007;
					if (distanceToSphere > 1)
						distanceToSphere = 1;
					m_sceneNavigator.TranslationFactor = SpaceDeviceEnvClass.TranslationFactor * distanceToSphere;
					m_sceneNavigator.RotationalFactor = SpaceDeviceEnvClass.RotationFactor;

					double globeRadius = (m_globeHookHelper.GlobeDisplay as IGlobeDisplayRendering).GlobeRadius;
					// The limit is the inverse of the globe radius, so it is expressed in units of
					// that radius.
					m_sceneNavigator.ViewingDistanceLimit = 1.0 / globeRadius;
					if ((m_globeHookHelper.Camera as IGlobeCamera).OrientationMode == esriGlobeCameraOrientationMode.esriGlobeCameraOrientationGlobal)
						m_sceneNavigator.NavigateGlobeGlobalMode(translation, rotation);
					else
						m_sceneNavigator.NavigateGlobeLocalMode(translation, rotation);
					break;
				#endregion

				#region AppType.DynamicDisplay
				case AppType.DynamicDisplay:
					m_mapNavigator.ActiveView = m_hookHelper.ActiveView;
					m_mapNavigator.Navigate2DDynamicMap(translation, rotation);
					break;
				#endregion

				#region AppType.ArcMap
				case AppType.ArcMap:
					m_mapNavigator.ActiveView = m_hookHelper.ActiveView;
					m_mapNavigator.Navigate2DMap(translation, rotation);
					break;
				#endregion

				#region AppType.ArcScene
				case AppType.ArcScene:
					m_sceneNavigator.SceneViewer = m_sceneHookHelper.ActiveViewer;
					m_sceneNavigator.Scene = m_sceneHookHelper.Scene;
					m_sceneNavigator.TranslationFactor = SpaceDeviceEnvClass.TranslationFactor;
					m_sceneNavigator.RotationalFactor = SpaceDeviceEnvClass.RotationFactor;
					m_sceneNavigator.NavigateScene(translation, rotation);
					break;
				#endregion
			}
		}

		/// <summary>
		/// The DeviceChange event occurs when the physical device is actually changed. 
		/// To detect when a new device is attached and initialzed by the TDxDevice object, 
		/// check for a value of sc_DevAttach in the reserved incoming parameter
		/// </summary>
		private void m_3DxDeviceEvents_DeviceChange(int reserved)
		{

		}

		#endregion

		#region IDisposable Member

		bool is_disposed = false;
		private bool m_engineApp = false;

		private void Dispose(bool disposing)
		{
			if (!is_disposed)
			{
				if (disposing)
				{
					// The device is only disconnected for engine apps. The static back-reference
					// is cleared only on explicit Dispose, not from the finalizer.
					if (m_engineApp)
						DisconnectSpaceDevice();
					// Remove static reference
					SpaceDeviceEnvClass.SpaceDeviceCommand = null;
				}

			}
			// The flag is set even on the finalizer path, so a later Dispose does no cleanup.
			is_disposed = true;
		}
		public void Dispose()
		{
			// Take yourself off the Finalization queue 
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
