using ESRI.ArcGIS.ArcGlobe;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ArcScene;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;

namespace ArcGIS3DxWare
{
	public sealed partial class SpaceDeviceCmd
	{
		#region Overridden Class Methods

		/// <summary>
		/// Occurs when this command is created: hooks the map, scene or globe, and connects the
		/// device
		/// </summary>
		/// <param name="hook">Instance of the application or Engine control</param>
		public override void OnCreate(object hook)
		{
			if (hook == null)
				return;

			// Exactly one hook helper is set, since the sensor input chooses the application by it
			if (hook is IMxApplication || hook is IMapControl)
			{
				m_hookHelper = new HookHelperClass();
				m_hookHelper.Hook = hook;
				m_appType = AppType.ArcMap;
			}
			else if (hook is ISxApplication || hook is ISceneControl)
			{
				m_sceneHookHelper = new SceneHookHelperClass();
				m_sceneHookHelper.Hook = hook;
				m_appType = AppType.ArcScene;
			}
			else if (hook is IGMxApplication || hook is IGlobeControl)
			{
				m_globeHookHelper = new GlobeHookHelperClass();
				m_globeHookHelper.Hook = hook;
				m_appType = AppType.ArcGlobe;
			}
			m_engineApp = (hook is IMapControl || hook is ISceneControl || hook is IGlobeControl);

			m_sceneNavigator = new SceneNavigatorCls();
			m_mapNavigator = new MapNavigatorCls();

			// Create the device and its event sinks
			m_3DxDevice = new TDx.TDxInput.DeviceClass();
			m_3DxDeviceEvents = m_3DxDevice as TDx.TDxInput._ISimpleDeviceEvents_Event;
			m_sensorEvents = m_3DxDevice.Sensor as TDx.TDxInput._ISensorEvents_Event;
			m_keyboardEvents = m_3DxDevice.Keyboard as TDx.TDxInput._IKeyboardEvents_Event;
			m_3DxDeviceEvents.DeviceChange += new TDx.TDxInput._ISimpleDeviceEvents_DeviceChangeEventHandler(m_3DxDeviceEvents_DeviceChange);
			m_sensorEvents.SensorInput += new TDx.TDxInput._ISensorEvents_SensorInputEventHandler(m_sensorEvents_SensorInput);
			m_keyboardEvents.KeyDown += new TDx.TDxInput._IKeyboardEvents_KeyDownEventHandler(m_keyboardEvents_KeyDown);
			m_keyboardEvents.KeyUp += new TDx.TDxInput._IKeyboardEvents_KeyUpEventHandler(m_keyboardEvents_KeyUp);
			m_3DxDevice.Connect();

			// The scene's contents set the translation sensitivity
			if (m_sceneHookHelper != null)
			{
				m_activeViewEvents = m_sceneHookHelper.Scene as IActiveViewEvents_Event;
				m_activeViewEvents.ContentsChanged += new IActiveViewEvents_ContentsChangedEventHandler(m_activeViewEvents_ContentsChanged);
			}
			// A hook update reconnects a device that dropped
			if (m_hookHelper != null)
			{
				m_hookHelperEvents = m_hookHelper as IHookHelperEvents_Event;
				m_hookHelperEvents.OnHookUpdated += new IHookHelperEvents_OnHookUpdatedEventHandler(m_hookHelperEvents_OnHookUpdated);
			}

			SpaceDeviceEnvClass.SpaceDeviceCommand = this;
		}

		#endregion

		#region Private Member Functions

		/// <summary>
		/// Undoes the subscriptions of OnCreate and disconnects the device
		/// </summary>
		private void DisconnectSpaceDevice()
		{
			if (m_activeViewEvents != null)
				m_activeViewEvents.ContentsChanged -= new IActiveViewEvents_ContentsChangedEventHandler(m_activeViewEvents_ContentsChanged);
			if (m_hookHelperEvents != null)
				m_hookHelperEvents.OnHookUpdated -= new IHookHelperEvents_OnHookUpdatedEventHandler(m_hookHelperEvents_OnHookUpdated);
			if (m_3DxDevice == null)
				return;
			m_3DxDeviceEvents.DeviceChange -= new TDx.TDxInput._ISimpleDeviceEvents_DeviceChangeEventHandler(m_3DxDeviceEvents_DeviceChange);
			m_sensorEvents.SensorInput -= new TDx.TDxInput._ISensorEvents_SensorInputEventHandler(m_sensorEvents_SensorInput);
			m_keyboardEvents.KeyDown -= new TDx.TDxInput._IKeyboardEvents_KeyDownEventHandler(m_keyboardEvents_KeyDown);
			m_keyboardEvents.KeyUp -= new TDx.TDxInput._IKeyboardEvents_KeyUpEventHandler(m_keyboardEvents_KeyUp);
			m_3DxDevice.Disconnect();
		}

		#endregion
	}
}
