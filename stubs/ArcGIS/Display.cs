// Stand-in for ArcGIS's display library (ArcGIS is a host program and is not on these
// machines). It draws nothing, but its display transformation between the pixel frame and map
// coordinates, and the pan and rotate tracking of its screen display, compute for real, since
// the map navigation is judged by the extent and rotation it leaves.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    public enum esriDisplayTransformationEnum
    {
        esriTransformPosition = 1,
        esriTransformSize = 2,
        esriTransformToMap = 4,
        esriTransformToDevice = 8
    }

    public interface IDisplayTransformation
    {
        /// <summary>The map area asked to be shown.</summary>
        IEnvelope VisibleBounds { get; set; }
        /// <summary>The visible bounds widened to the shape of the device frame.</summary>
        IEnvelope FittedBounds { get; }
        IEnvelope Bounds { get; set; }
        tagRECT DeviceFrame { get; set; }
        /// <summary>Degrees the map is turned counter-clockwise on the screen.</summary>
        double Rotation { get; set; }
        IPoint ToMapPoint(int x, int y);
        void FromMapPoint(IPoint mapPoint, out int x, out int y);
        void TransformCoords(ref WKSPoint mapPoints, ref tagPOINT devicePoints, int numPoints, int options);
        void TransformRect(IEnvelope mapRect, ref tagRECT deviceRect, int options);
    }

    public class DisplayTransformationClass : IDisplayTransformation
    {
        private IEnvelope m_visibleBounds = new EnvelopeClass { XMax = 800, YMax = 600 };

        public IEnvelope VisibleBounds
        {
            get { return EnvelopeClass.Copy(m_visibleBounds); }
            set { m_visibleBounds = EnvelopeClass.Copy(value); }
        }

        public IEnvelope FittedBounds
        {
            get
            {
                EnvelopeClass fitted = new EnvelopeClass();
                double halfWidth = (DeviceFrame.right - DeviceFrame.left) * Resolution / 2;
                double halfHeight = (DeviceFrame.bottom - DeviceFrame.top) * Resolution / 2;
                fitted.PutCoords(CenterX - halfWidth, CenterY - halfHeight, CenterX + halfWidth, CenterY + halfHeight);
                return fitted;
            }
        }

        public IEnvelope Bounds { get; set; }
        public tagRECT DeviceFrame { get; set; } = new tagRECT { right = 800, bottom = 600 };
        public double Rotation { get; set; }

        private double CenterX => (m_visibleBounds.XMin + m_visibleBounds.XMax) / 2;
        private double CenterY => (m_visibleBounds.YMin + m_visibleBounds.YMax) / 2;

        /// <summary>Map units a pixel.</summary>
        private double Resolution => Math.Max(m_visibleBounds.Width / (DeviceFrame.right - DeviceFrame.left),
            m_visibleBounds.Height / (DeviceFrame.bottom - DeviceFrame.top));

        public IPoint ToMapPoint(int x, int y)
        {
            double u = (x - (DeviceFrame.left + DeviceFrame.right) / 2.0) * Resolution;
            double v = ((DeviceFrame.top + DeviceFrame.bottom) / 2.0 - y) * Resolution;
            double angle = Rotation * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            return PointClass.Make(CenterX + u * cos - v * sin, CenterY + u * sin + v * cos, 0);
        }

        public void FromMapPoint(IPoint mapPoint, out int x, out int y)
        {
            double dx = mapPoint.X - CenterX, dy = mapPoint.Y - CenterY;
            double angle = Rotation * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            x = (int)Math.Round((DeviceFrame.left + DeviceFrame.right) / 2.0 + (dx * cos + dy * sin) / Resolution);
            y = (int)Math.Round((DeviceFrame.top + DeviceFrame.bottom) / 2.0 - (-dx * sin + dy * cos) / Resolution);
        }

        /// <summary>Converts one device point to map coordinates (esriTransformToMap).</summary>
        public void TransformCoords(ref WKSPoint mapPoints, ref tagPOINT devicePoints, int numPoints, int options)
        {
            // numPoints and options are not read: only this one point is converted, and always
            // from device to map, even under esriTransformToDevice, whereas ArcGIS converts
            // numPoints points in the direction that options names.
            IPoint point = ToMapPoint(devicePoints.x, devicePoints.y);
            mapPoints.X = point.X;
            mapPoints.Y = point.Y;
        }

        /// <summary>Puts in mapRect the map envelope of the device rectangle (esriTransformToMap).</summary>
        public void TransformRect(IEnvelope mapRect, ref tagRECT deviceRect, int options)
        {
            // options is not read, so mapRect is always the one filled and deviceRect is never
            // written, whereas ArcGIS, given esriTransformToDevice, fills deviceRect from mapRect
            // instead.
            IPoint[] corners = { ToMapPoint(deviceRect.left, deviceRect.top), ToMapPoint(deviceRect.right, deviceRect.top),
                ToMapPoint(deviceRect.left, deviceRect.bottom), ToMapPoint(deviceRect.right, deviceRect.bottom) };
            mapRect.PutCoords(double.MaxValue, double.MaxValue, double.MinValue, double.MinValue);
            foreach (IPoint corner in corners)
            {
                mapRect.PutCoords(Math.Min(mapRect.XMin, corner.X), Math.Min(mapRect.YMin, corner.Y),
                    Math.Max(mapRect.XMax, corner.X), Math.Max(mapRect.YMax, corner.Y));
            }
        }
    }

    public interface IDisplay
    {
        IDisplayTransformation DisplayTransformation { get; set; }
    }

    public interface IScreenDisplay : IDisplay
    {
        int hWnd { get; }
        IEnvelope ClipEnvelope { get; }
        int get_CacheMemDC(short index);
        void PanStart(IPoint startPoint);
        void PanMoveTo(IPoint movePoint);
        /// <summary>The visible bounds moved by the pan, or null when no pan was started.</summary>
        IEnvelope PanStop();
        void RotateStart(IPoint startPoint, IPoint centerPoint);
        void RotateMoveTo(IPoint movePoint);
        void RotateTimer();
        /// <summary>The display rotation that the tracked turn gives, in degrees.</summary>
        double RotateStop();
    }

    public class ScreenDisplayClass : IScreenDisplay
    {
        private IPoint m_trackStart, m_trackTo, m_rotateCenter;

        public IDisplayTransformation DisplayTransformation { get; set; } = new DisplayTransformationClass();
        /// <summary>
        /// Always 0, with no window behind this display, whereas ArcGIS gives the handle of the
        /// display's window.
        /// </summary>
        public int hWnd => 0;
        public IEnvelope ClipEnvelope => DisplayTransformation.FittedBounds;

        /// <summary>The drawing stand-in has no device contexts: the cache is the screen's (0).</summary>
        public int get_CacheMemDC(short index)
        {
            return 0;
        }

        public void PanStart(IPoint startPoint)
        {
            m_trackStart = m_trackTo = PointClass.Make(startPoint.X, startPoint.Y, 0);
        }

        public void PanMoveTo(IPoint movePoint)
        {
            // Only records the point for PanStop to use; nothing is moved or redrawn here, as
            // ArcGIS does while a pan is tracked.
            m_trackTo = PointClass.Make(movePoint.X, movePoint.Y, 0);
        }

        public IEnvelope PanStop()
        {
            if (m_trackStart == null)
                return null;
            IEnvelope extent = DisplayTransformation.VisibleBounds;
            extent.PutCoords(extent.XMin + m_trackStart.X - m_trackTo.X, extent.YMin + m_trackStart.Y - m_trackTo.Y,
                extent.XMax + m_trackStart.X - m_trackTo.X, extent.YMax + m_trackStart.Y - m_trackTo.Y);
            m_trackStart = null;
            return extent;
        }

        public void RotateStart(IPoint startPoint, IPoint centerPoint)
        {
            m_rotateCenter = PointClass.Make(centerPoint.X, centerPoint.Y, 0);
            PanStart(startPoint);
        }

        public void RotateMoveTo(IPoint movePoint)
        {
            PanMoveTo(movePoint);
        }

        /// <summary>
        /// Empty: the tracked turn is only read by RotateStop, whereas ArcGIS redraws the display
        /// at the tracked angle on each call.
        /// </summary>
        public void RotateTimer()
        {
        }

        public double RotateStop()
        {
            double turned = Math.Atan2(m_trackTo.Y - m_rotateCenter.Y, m_trackTo.X - m_rotateCenter.X)
                - Math.Atan2(m_trackStart.Y - m_rotateCenter.Y, m_trackStart.X - m_rotateCenter.X);
            m_trackStart = null;
            return DisplayTransformation.Rotation + Math.IEEERemainder(turned * 180 / Math.PI, 360);
        }
    }
}
