// Stand-in for the motion controller's device API (TDx.TDxInput). The real device and its
// driver are not on these machines: this is a plain stand-in with only the members that the
// plug-in calls, and a Driver through which the example and the tests post what the device
// would send.
using System.Collections.Generic;

namespace TDx.TDxInput
{
    public delegate void _ISimpleDeviceEvents_DeviceChangeEventHandler(int reserved);
    public delegate void _ISensorEvents_SensorInputEventHandler();
    public delegate void _IKeyboardEvents_KeyDownEventHandler(int keyCode);
    public delegate void _IKeyboardEvents_KeyUpEventHandler(int keyCode);

    public interface IVector3D
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
        double Length { get; }
    }

    public interface IAngleAxis
    {
        double X { get; }
        double Y { get; }
        double Z { get; }
        double Angle { get; }
    }

    public interface ISensor
    {
        IVector3D Translation { get; }
        IAngleAxis Rotation { get; }
        double Period { get; }
    }

    public interface IKeyboard
    {
    }

    public interface ISimpleDevice
    {
        void Connect();
        void Disconnect();
        bool IsConnected { get; }
        ISensor Sensor { get; }
        IKeyboard Keyboard { get; }
    }

    public interface _ISimpleDeviceEvents_Event
    {
        event _ISimpleDeviceEvents_DeviceChangeEventHandler DeviceChange;
    }

    public interface _ISensorEvents_Event
    {
        event _ISensorEvents_SensorInputEventHandler SensorInput;
    }

    public interface _IKeyboardEvents_Event
    {
        event _IKeyboardEvents_KeyDownEventHandler KeyDown;
        event _IKeyboardEvents_KeyUpEventHandler KeyUp;
    }

    public class Vector3D : IVector3D
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Z { get; internal set; }
        public double Length => System.Math.Sqrt(X * X + Y * Y + Z * Z);
    }

    public class AngleAxis : IAngleAxis
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Z { get; internal set; }
        public double Angle { get; internal set; }
    }

    public class Sensor : ISensor, _ISensorEvents_Event
    {
        private readonly Vector3D m_translation = new Vector3D();
        private readonly AngleAxis m_rotation = new AngleAxis();

        public IVector3D Translation => m_translation;
        public IAngleAxis Rotation => m_rotation;
        /// <summary>Milliseconds between two inputs of the device.</summary>
        public double Period => 16;
        public event _ISensorEvents_SensorInputEventHandler SensorInput;

        internal void Post(double tx, double ty, double tz, double rx, double ry, double rz, double angle)
        {
            m_translation.X = tx; m_translation.Y = ty; m_translation.Z = tz;
            m_rotation.X = rx; m_rotation.Y = ry; m_rotation.Z = rz; m_rotation.Angle = angle;
            SensorInput?.Invoke();
        }
    }

    public class Keyboard : IKeyboard, _IKeyboardEvents_Event
    {
        public event _IKeyboardEvents_KeyDownEventHandler KeyDown;
        public event _IKeyboardEvents_KeyUpEventHandler KeyUp;

        internal void Press(int keyCode)
        {
            KeyDown?.Invoke(keyCode);
            KeyUp?.Invoke(keyCode);
        }
    }

    public class DeviceClass : ISimpleDevice, _ISimpleDeviceEvents_Event
    {
        internal readonly Sensor m_sensor = new Sensor();
        internal readonly Keyboard m_keyboard = new Keyboard();

        public bool IsConnected => Driver.Connected.Contains(this);
        public ISensor Sensor => m_sensor;
        public IKeyboard Keyboard => m_keyboard;
        public event _ISimpleDeviceEvents_DeviceChangeEventHandler DeviceChange;

        public void Connect()
        {
            if (!IsConnected)
                Driver.Connected.Add(this);
        }

        public void Disconnect()
        {
            Driver.Connected.Remove(this);
        }
    }

    /// <summary>
    /// What the device driver does: hands the controller's input and key presses to every
    /// connected device object, and drops them when the controller is unplugged.
    /// </summary>
    public static class Driver
    {
        internal static readonly List<DeviceClass> Connected = new List<DeviceClass>();

        /// <summary>How many device objects are connected.</summary>
        public static int ConnectedDevices => Connected.Count;

        /// <summary>Posts a sensor input: translation, then rotation axis and angle.</summary>
        public static void PostSensorInput(double tx, double ty, double tz, double rx, double ry, double rz, double angle)
        {
            foreach (DeviceClass device in Connected.ToArray())
                device.m_sensor.Post(tx, ty, tz, rx, ry, rz, angle);
        }

        /// <summary>Presses and lets go of key keyCode.</summary>
        public static void PressKey(int keyCode)
        {
            foreach (DeviceClass device in Connected.ToArray())
                device.m_keyboard.Press(keyCode);
        }

        /// <summary>The controller is unplugged: every device object loses its connection.</summary>
        public static void Unplug()
        {
            Connected.Clear();
        }
    }
}
