/*
 * Turns 3D input device motion (a translation vector and an angle-axis rotation) into 2D
 * navigation of an ArcGIS active view. Navigate2DMap runs a small state machine. From rest, the
 * dominant translation axis picks either a screen-display pan or a bitmap zoom preview, and
 * rotation input starts a display rotation. Later calls continue whichever gesture is active, and
 * a call with no motion ends all gestures, commits the new extent or rotation and redraws.
 * Navigate2DDynamicMap instead changes visible bounds and rotation directly on each call and
 * refreshes at once. The zoom preview's GDI bitmap lives from StartBitmapZoom until EndBitmapZoom.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Controls;

using TDx.TDxInput;
using IVector3D = TDx.TDxInput.IVector3D;

namespace ArcGIS3DxWare
{
    class MapNavigatorCls
    {
        #region Class Constructor
        public MapNavigatorCls()
        {
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Must be set before navigating, because the navigation code uses it without a null check.
        /// </summary>
        public IActiveView ActiveView
        {
            get { return m_activeView; }
            set { m_activeView = value; }
        }
        /// <summary>
        /// Multiplies raw translation in both navigation methods, and Navigate2DMap applies it a
        /// second time when continuing a pan.
        /// </summary>
        public double PanScale
        {
            get { return m_panScale; }
            set { m_panScale = value; }
        }

        /// <summary>
        /// Scales vertical translation into the per-call change of the zoom factor: with the
        /// default 0.0005, a dY of 100 adds 0.05.
        /// </summary>
        public double ZoomScale
        {
            get { return m_zoomScale; }
            set { m_zoomScale = value; }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Converts a device pixel to map coordinates through the shared m_mapPt and m_tagPoint
        /// buffers. It writes the result into the caller's point and returns that same object, so
        /// callers reuse one IPoint instead of allocating.
        /// </summary>
        private IPoint QueryMapPoint(IDisplay pDisplay, int x, int y, ref IPoint point)
        {
            m_mapPt.X = 0;
            m_mapPt.Y = 0;

            m_tagPoint.x = x;
            m_tagPoint.y = y;
            ((IScreenDisplay)pDisplay).DisplayTransformation.TransformCoords(ref m_mapPt,
                ref m_tagPoint, 1, (int)(esriDisplayTransformationEnum.esriTransformPosition | esriDisplayTransformationEnum.esriTransformToMap));

            point.PutCoords(m_mapPt.X, m_mapPt.Y);

            return point;
        }

        /// <summary>
        /// Begins a zoom preview: it resets the factor to 1 and allocates a bitmap the size of the
        /// device frame, compatible with the cache DC. The frame's top-left corner is kept as the
        /// screen offset for drawing. If allocation fails, only a trace line is written, and later
        /// preview frames are skipped because m_hbmp stays zero.
        /// </summary>
        private void StartBitmapZoom()
        {
            m_bZooming = true;
            m_zoom = 1.0;

            m_cache_hDC = (IntPtr)m_activeView.ScreenDisplay.get_CacheMemDC((short)(-3));
            IDisplayTransformation displayTransformation = m_activeView.ScreenDisplay.DisplayTransformation;
            tagRECT displayFrame = displayTransformation.DeviceFrame;

            m_hbmp = MPWin32Cls.CreateCompatibleBitmap(m_cache_hDC,
                displayFrame.right - displayFrame.left, displayFrame.bottom - displayFrame.top);

            if (m_hbmp == IntPtr.Zero)
            {
                System.Diagnostics.Trace.WriteLine("Failed to create compatible bitmap from screen cache.");
            }

            m_offsetX = displayFrame.left;
            m_offsetY = displayFrame.top;
        }

        /// <summary>
        /// Adds zoomValue to the accumulated factor, rejecting a step that would make it negative.
        /// It then fills the preview bitmap with the window colour and stretches a centred wid by
        /// hei source rectangle of the cache onto it. For an 800x600 image and factor 1.25, the
        /// source is 1000x750 starting near (-99,-74), so the map looks smaller; a factor below 1
        /// crops the centre and enlarges it.
        /// </summary>
        private void ContinueBitmapZoom(double zoomValue)
        {
            if (m_bZooming == false)
                return;

            double prevZoom = m_zoom;
            m_zoom += zoomValue;
            if (m_zoom < 0)
            {
                m_zoom = prevZoom;
            }

            m_cache_hDC = (IntPtr)m_activeView.ScreenDisplay.get_CacheMemDC((short)(-3));

            if (m_hbmp == IntPtr.Zero)
                return;
            // This managed copy is used only for the preview's width and height, and it is
            // disposed at the end.
            Bitmap srcimg = Image.FromHbitmap((IntPtr)m_hbmp);

            IntPtr hdcMem = MPWin32Cls.CreateCompatibleDC(IntPtr.Zero);
            // Selecting m_hbmp into a fresh memory DC lets GDI draw into it. The old bitmap is
            // selected back and the DC deleted before returning, so m_hbmp stays owned by this
            // class until EndBitmapZoom.
            IntPtr hOrigBMP = MPWin32Cls.SelectObject(hdcMem, m_hbmp);

            tagRECT drawRect = new tagRECT();
            drawRect.left = 0;
            drawRect.top = 0;
            drawRect.right = srcimg.Width;
            drawRect.bottom = srcimg.Height;
            MPWin32Cls.FillRect(hdcMem, ref drawRect, MPWin32Cls.GetSysColorBrush(COLOR_WINDOW));
            MPWin32Cls.SetStretchBltMode(hdcMem, 3);

            // A factor of exactly zero passes the negative guard above, so it falls back to a 1x1
            // source rectangle.
            float wid = 1; wid = (float)(m_zoom > 0 ? srcimg.Width * m_zoom : wid);
            float hei = 1; hei = (float)(m_zoom > 0 ? srcimg.Height * m_zoom : hei);
            float new_x = (float)((srcimg.Width - wid) / 2.0 + 0.5);
            float new_y = (float)((srcimg.Height - hei) / 2.0 + 0.5);
            MPWin32Cls.StretchBlt(hdcMem, 0, 0, srcimg.Width, srcimg.Height,
                m_cache_hDC, (int)new_x, (int)new_y, (int)wid, (int)hei, SRCCOPY);

            DrawBitmapZoom(m_offsetX, m_offsetY, hdcMem, ref srcimg);

            MPWin32Cls.SelectObject(hdcMem, hOrigBMP);
            MPWin32Cls.DeleteDC(hdcMem);
            srcimg.Dispose();
        }

        /// <summary>
        /// Copies the rendered preview from the memory DC onto the window's DC at the device-frame
        /// offset, then releases the window DC.
        /// </summary>
        private void DrawBitmapZoom(int x, int y, IntPtr hDC, ref Bitmap bm)
        {
            IntPtr hdc = (IntPtr)m_activeView.ScreenDisplay.hWnd;
            IntPtr hdcScreen = MPWin32Cls.GetDC((int)hdc);
            MPWin32Cls.BitBlt(hdcScreen, x, y, bm.Width, bm.Height, hDC, 0, 0, SRCCOPY);
            MPWin32Cls.ReleaseDC(hdc, hdcScreen);
        }

        /// <summary>
        /// Commits the preview by scaling the current extent about its centre by the accumulated
        /// factor, so the map matches what was shown. For example, extent 0..100 with factor 1.2
        /// gives a half-width of 60 around 50, so -10..110. It then frees the bitmap and clears the
        /// flag; if no zoom is active, it does nothing.
        /// </summary>
        private void EndBitmapZoom()
        {
            if (m_bZooming == false)
                return;

            IEnvelope envelope = m_activeView.Extent;
            double xmin, ymin, xmax, ymax;
            envelope.QueryCoords(out xmin, out ymin, out xmax, out ymax);

            double weight = (xmax - xmin) * m_zoom / 2.0;
            double height = (ymax - ymin) * m_zoom / 2.0;
            double centX = (xmin + xmax) / 2.0;
            double centY = (ymin + ymax) / 2.0;
            xmin = centX - weight; ymin = centY - height; xmax = centX + weight; ymax = centY + height;

            envelope.PutCoords(xmin, ymin, xmax, ymax);
            m_activeView.Extent = envelope;

            MPWin32Cls.DeleteObject(m_hbmp);
            m_hbmp = IntPtr.Zero;
            m_bZooming = false;
        }

        /// <summary>
        /// Starts a screen-display pan anchored at the map point under pixel (0,0), so later moves
        /// are pixel offsets from that origin.
        /// </summary>
        private void StartPanning()
        {
            m_bPanning = true;
            m_panPosX = m_panPosY = 0;
            QueryMapPoint(m_activeView.ScreenDisplay, m_panPosX, m_panPosY, ref m_panPoint);
            m_activeView.ScreenDisplay.PanStart(m_panPoint);
        }

        /// <summary>
        /// Offsets are accumulated as whole pixels, so each step's fraction is truncated first: a
        /// step of 0.9 moves nothing.
        /// </summary>
        private void ContinuePanning(double panX, double panY)
        {
            if (m_bPanning == false)
                return;

            m_panPosX += (int)panX;
            m_panPosY += (int)panY;
            QueryMapPoint(m_activeView.ScreenDisplay, m_panPosX, m_panPosY, ref m_panPoint);

            m_activeView.ScreenDisplay.PanMoveTo(m_panPoint);
        }

        private void EndPanning()
        {
            if (m_bPanning == false)
                return;

            // PanStop may return null, and in that case the extent is left unchanged.
            IEnvelope newExtent = m_activeView.ScreenDisplay.PanStop();

            if (newExtent != null)
                m_activeView.Extent = newExtent;

            m_bPanning = false;
        }

        /// <summary>
        /// Begins a display rotation around the centre of the clip envelope. The handle point is
        /// placed at the map distance of a (50,50) pixel offset from that centre, then moved onto
        /// the zero-angle direction to match m_angle, which was just reset.
        /// </summary>
        private void StartRotating()
        {
            m_bRotating = true;
            m_angle = 0;

            IEnvelope clip = m_activeView.ScreenDisplay.ClipEnvelope;
            m_centerPoint.PutCoords((clip.XMin + clip.XMax) / 2, (clip.YMin + clip.YMax) / 2);

            int screenX, screenY;
            m_activeView.ScreenDisplay.DisplayTransformation.FromMapPoint(m_centerPoint, out screenX, out screenY);
            m_rotatePoint = m_activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(screenX + 50, screenY + 50);

            double dist_x = m_rotatePoint.X - m_centerPoint.X;
            double dist_y = m_rotatePoint.Y - m_centerPoint.Y;
            double dist_len = System.Math.Sqrt(dist_x * dist_x + dist_y * dist_y);
            m_rotatePoint.X = m_centerPoint.X + dist_len * System.Math.Cos(-m_angle * Math.PI / 180);
            m_rotatePoint.Y = m_centerPoint.Y + dist_len * System.Math.Sin(-m_angle * Math.PI / 180);

            m_activeView.ScreenDisplay.RotateStart(m_rotatePoint, m_centerPoint);
        }

        /// <summary>
        /// Adds the step in degrees to the running angle and resets it to zero once it passes 360
        /// in either direction. It then moves the handle to that angle on a circle whose radius is
        /// the handle's current distance from m_centerPoint. RotateTimer is called afterwards so
        /// the display updates during the drag.
        /// </summary>
        private void ContinueRotating(double angle)
        {
            if (m_bRotating == false)
                return;

            double dist_x = m_rotatePoint.X - m_centerPoint.X;
            double dist_y = m_rotatePoint.Y - m_centerPoint.Y;
            double dist_len = System.Math.Sqrt(dist_x * dist_x + dist_y * dist_y);

            m_angle += angle;
            if (m_angle > 360)
            {
                m_angle = 0;
            }
            if (m_angle < -360)
            {
                m_angle = 0;
            }

            m_rotatePoint.X = m_centerPoint.X + dist_len * System.Math.Cos(-m_angle * Math.PI / 180);
            m_rotatePoint.Y = m_centerPoint.Y + dist_len * System.Math.Sin(-m_angle * Math.PI / 180);

            m_activeView.ScreenDisplay.RotateMoveTo(m_rotatePoint);

            m_activeView.ScreenDisplay.RotateTimer();
        }

        /// <summary>
        /// Takes the final angle from RotateStop and writes it into the display transformation, so
        /// the rotation stays after the gesture.
        /// </summary>
        private void EndRotating()
        {
            if (m_bRotating == false)
                return;

            double angle = m_activeView.ScreenDisplay.RotateStop();
            m_activeView.ScreenDisplay.DisplayTransformation.Rotation = angle;

            m_bRotating = false;

            m_angle = angle;
        }

        /// <summary>
        /// Ends all three gestures, each End method doing nothing when its gesture is inactive,
        /// then marks the navigator at rest and redraws.
        /// </summary>
        private void StopNavigate()
        {
            EndPanning();
            EndBitmapZoom();
            EndRotating();
            m_bAtRest = true;
            RefreshDisplay();
        }

        /// <summary>
        /// The flag is raised across Refresh so that Navigate2DMap ignores input that arrives while
        /// the view redraws.
        /// </summary>
        private void RefreshDisplay()
        {
            m_bRefreshingDisplay = true;
            m_activeView.Refresh();
            m_bRefreshingDisplay = false;
        }
        #endregion

        #region New Public Methods
        /// <summary>
        /// Handles one input sample. Zero angle with zero translation ends all gestures. From rest,
        /// the larger of |dX| and |dZ| is weighed against |dY| to choose panning or zooming;
        /// otherwise both zoom and pan get their values and ignore them if inactive. Pan steps are
        /// scaled by PanScale twice: with the default 0.5, an X of 10 gives dX 5 and a step of
        /// -2.5, which is truncated to -2 pixels.
        /// </summary>
        public void Navigate2DMap(IVector3D translation, IAngleAxis angleAxis)
        {
            if (m_bRefreshingDisplay == true)
                return;

            double translationLength = translation.Length;
            double angle = angleAxis.Angle;

            double dX = translation.X * m_panScale;
            double dY = translation.Y * m_panScale;
            double dZ = translation.Z * m_panScale;

            double dAxisX = angleAxis.X;
            double dAxisY = angle * angleAxis.Y;
            double dAxisZ = angleAxis.Z;

            if (angle <= 0 && translationLength <= 0)
            {
                StopNavigate();
            }

            if (m_bAtRest == true)
            {
                double px = Math.Max(Math.Abs(dX), Math.Abs(dZ));
                if (px > Math.Abs(dY))
                {
                    m_bZooming = false;
                    m_bRotating = false;
                    m_bAtRest = false;
                    StartPanning();
                }
                else if (dY != 0.0)
                {
                    m_bPanning = false;
                    m_bRotating = false;

                    StartBitmapZoom();

                    m_bAtRest = false;
                }
            }
            else
            {
                ContinueBitmapZoom(dY * m_zoomScale);
                ContinuePanning(-dX * m_panScale, -dZ * m_panScale);
            }

            // Rotation uses only the axis's Y component weighted by the angle. It can start only
            // if translation did not already leave rest in this call, and each step passes dAxisY
            // times 0.025 degrees with the default rotate scale.
            if (angle != 0 && dAxisY != 0)
            {
                IEnvelope fittedBounds = m_activeView.ScreenDisplay.DisplayTransformation.FittedBounds;
                m_centerPoint.PutCoords((fittedBounds.XMin + fittedBounds.XMax) * 0.5,
                    (fittedBounds.YMin + fittedBounds.YMax) * 0.5);

                if (m_bAtRest == true)
                {
                    StartRotating();
                    m_bAtRest = false;
                }
                else
                {
                    ContinueRotating(dAxisY * m_rotateScale * 0.1);
                }
            }
        }

        /// <summary>
        /// Applies one sample straight to the display, with no gestures or caching. Vertical
        /// translation widens or narrows the device frame by |dY| pixels per side, and that frame
        /// is converted to map bounds with rotation zeroed so it maps unrotated; the rotation is
        /// then restored. For a dY of 3, the frame grows 3 pixels per side, so more map fits and
        /// the view zooms out.
        /// </summary>
        public void Navigate2DDynamicMap(IVector3D translation, IAngleAxis angleAxis)
        {
            double translationLength = translation.Length;
            double angle = angleAxis.Angle;

            // Translation is doubled on top of PanScale, so the default 0.5 passes device values
            // through unchanged.
            double dX = translation.X * m_panScale * 2;
            double dY = translation.Y * m_panScale * 2;
            double dZ = translation.Z * m_panScale * 2;

            double dAxisX = angleAxis.X;
            double dAxisY = angle * angleAxis.Y;
            double dAxisZ = angleAxis.Z;

            tagRECT displayFrame = m_activeView.ScreenDisplay.DisplayTransformation.DeviceFrame;
            int width = displayFrame.left + displayFrame.right;
            int height = displayFrame.top + displayFrame.bottom;
            int centerX = width / 2;
            int centerY = height / 2;

            IEnvelope fittedBounds = m_activeView.ScreenDisplay.DisplayTransformation.FittedBounds;
            m_centerPoint.PutCoords((fittedBounds.XMin + fittedBounds.XMax) * 0.5,
                (fittedBounds.YMin + fittedBounds.YMax) * 0.5);


            double displayRotation = m_activeView.ScreenDisplay.DisplayTransformation.Rotation;

            if (displayRotation != 0)
            {
                m_activeView.ScreenDisplay.DisplayTransformation.Rotation = 0;
            }

            int distance = (int)Math.Abs(dY);
            if (dY > 0)
            {
                displayFrame.left = displayFrame.left - distance;
                displayFrame.right = displayFrame.right + distance;
                displayFrame.top = displayFrame.top - distance;
                displayFrame.bottom = displayFrame.bottom + distance;
            }
            else
            {
                displayFrame.left = displayFrame.left + distance;
                displayFrame.right = displayFrame.right - distance;
                displayFrame.top = displayFrame.top + distance;
                displayFrame.bottom = displayFrame.bottom - distance;
            }

            m_activeView.ScreenDisplay.DisplayTransformation.TransformRect(fittedBounds, ref displayFrame,
                (int)esriDisplayTransformationEnum.esriTransformToMap);

            m_activeView.ScreenDisplay.DisplayTransformation.Rotation = displayRotation;

            // The bounds are recentred on the pixel shifted by dX horizontally and dZ vertically
            // from the computed centre.
            centerX = centerX + (int)dX;
            centerY = centerY + (int)dZ;
            m_centerPoint = m_activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(centerX, centerY);
            fittedBounds.CenterAt(m_centerPoint);
            m_activeView.ScreenDisplay.DisplayTransformation.VisibleBounds = fittedBounds;

            if (dAxisY != 0)
            {
                // A nonzero Y rotation turns the display by 0.005 times the angle, with its
                // direction taken from the sign of dAxisY.
                m_activeView.ScreenDisplay.DisplayTransformation.Rotation += 0.005 * angle * Math.Sign(-dAxisY);
            }

            m_activeView.Refresh();
        }

        #endregion

        #region Private Members
        /// <summary>
        /// These constants are passed to the GDI blit and system-brush calls in the zoom preview.
        /// </summary>
        const int SRCCOPY = 13369376;
        const int COLOR_WINDOW = 5;

        private bool m_bPanning;
        private bool m_bZooming;
        private bool m_bRotating;
        /// <summary>
        /// Starts true so that the first moving sample begins a gesture.
        /// </summary>
        private bool m_bAtRest = true;

        private int m_offsetX;
        private int m_offsetY;
        private int m_panPosX;
        private int m_panPosY;

        private IActiveView m_activeView;

        private bool m_bRefreshingDisplay;

        /// <summary>
        /// Accumulated preview zoom factor: 1 means unchanged, and values above 1 show more of the
        /// map.
        /// </summary>
        private double m_zoom = 1.0;
        /// <summary>
        /// Running rotation in degrees used to place the rotate handle; EndRotating overwrites it
        /// with the angle from RotateStop.
        /// </summary>
        private double m_angle;
        private double m_panScale = 0.5;
        private double m_zoomScale = 0.0005;
        private double m_rotateScale = 0.25;

        /// <summary>
        /// Preview bitmap, nonzero only between a successful StartBitmapZoom and the matching
        /// EndBitmapZoom.
        /// </summary>
        private IntPtr m_hbmp = IntPtr.Zero;
        private IntPtr m_cache_hDC = IntPtr.Zero;

        /// <summary>
        /// Reused point objects; QueryMapPoint writes into m_panPoint in place.
        /// </summary>
        private IPoint m_panPoint = new PointClass();
        private IPoint m_centerPoint = new PointClass();
        private IPoint m_rotatePoint = new PointClass();

        // for QueryMapPoint
        private WKSPoint m_mapPt = new WKSPoint();
        private tagPOINT m_tagPoint = new tagPOINT();
        #endregion
    }
}
