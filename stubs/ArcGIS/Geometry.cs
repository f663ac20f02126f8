// Stand-in for ArcGIS's geometry library (ArcGIS is a host program and is not on these
// machines): points, 3D vectors and envelopes with only the members that the plug-in calls,
// computing for real since the navigation reads back what it sets.
using System;

namespace ESRI.ArcGIS.Geometry
{
    public struct WKSPoint
    {
        public double X;
        public double Y;
    }

    public interface IPoint
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        bool IsEmpty { get; }
        void PutCoords(double x, double y);
        void QueryCoords(out double x, out double y);
    }

    /// <summary>A point is empty until a coordinate is put in it; its coordinates start at 0.</summary>
    public class PointClass : IPoint
    {
        /// <summary>
        /// In ArcGIS an empty point's coordinates read NaN, not 0.
        /// </summary>
        private double m_x, m_y, m_z;

        public double X { get { return m_x; } set { m_x = value; IsEmpty = false; } }
        public double Y { get { return m_y; } set { m_y = value; IsEmpty = false; } }
        public double Z { get { return m_z; } set { m_z = value; IsEmpty = false; } }
        public bool IsEmpty { get; private set; } = true;

        public void PutCoords(double x, double y)
        {
            X = x;
            Y = y;
        }

        public void QueryCoords(out double x, out double y)
        {
            x = m_x;
            y = m_y;
        }

        internal static PointClass Make(double x, double y, double z)
        {
            return new PointClass { X = x, Y = y, Z = z };
        }
    }

    public interface IVector
    {
    }

    public interface IVector3D : IVector
    {
        double XComponent { get; set; }
        double YComponent { get; set; }
        double ZComponent { get; set; }
        double Magnitude { get; set; }
        /// <summary>Radians in the XY plane, counter-clockwise from the X axis.</summary>
        double Azimuth { get; set; }
        /// <summary>Radians above the XY plane.</summary>
        double Inclination { get; set; }
        void SetComponents(double x, double y, double z);
        void QueryComponents(ref double x, ref double y, ref double z);
        void Normalize();
        void Scale(double factor);
        /// <summary>Turns the vector by angle radians, counter-clockwise about axis.</summary>
        void Rotate(double angle, IVector3D axis);
        /// <summary>The vector from point2 to point1.</summary>
        void ConstructDifference(IPoint point1, IPoint point2);
        void ConstructCrossProduct(IVector vector1, IVector vector2);
        IVector CrossProduct(IVector other);
    }

    public class Vector3DClass : IVector3D
    {
        public double XComponent { get; set; }
        public double YComponent { get; set; }
        public double ZComponent { get; set; }

        public double Magnitude
        {
            get { return Math.Sqrt(XComponent * XComponent + YComponent * YComponent + ZComponent * ZComponent); }
            set
            {
                double magnitude = Magnitude;
                if (magnitude > 0)
                    Scale(value / magnitude);
            }
        }

        public double Azimuth
        {
            get { return Math.Atan2(YComponent, XComponent); }
            set { SetPolar(value, Inclination, Magnitude); }
        }

        public double Inclination
        {
            get { return Math.Atan2(ZComponent, Math.Sqrt(XComponent * XComponent + YComponent * YComponent)); }
            set { SetPolar(Azimuth, value, Magnitude); }
        }

        private void SetPolar(double azimuth, double inclination, double magnitude)
        {
            SetComponents(magnitude * Math.Cos(inclination) * Math.Cos(azimuth),
                magnitude * Math.Cos(inclination) * Math.Sin(azimuth), magnitude * Math.Sin(inclination));
        }

        public void SetComponents(double x, double y, double z)
        {
            XComponent = x;
            YComponent = y;
            ZComponent = z;
        }

        public void QueryComponents(ref double x, ref double y, ref double z)
        {
            x = XComponent;
            y = YComponent;
            z = ZComponent;
        }

        public void Normalize()
        {
            Magnitude = 1;
        }

        public void Scale(double factor)
        {
            SetComponents(XComponent * factor, YComponent * factor, ZComponent * factor);
        }

        public void Rotate(double angle, IVector3D axis)
        {
            Vector3DClass k = Make(axis.XComponent, axis.YComponent, axis.ZComponent);
            k.Normalize();
            Vector3DClass kxv = (Vector3DClass)k.CrossProduct(this);
            double kv = k.XComponent * XComponent + k.YComponent * YComponent + k.ZComponent * ZComponent;
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            SetComponents(XComponent * cos + kxv.XComponent * sin + k.XComponent * kv * (1 - cos),
                YComponent * cos + kxv.YComponent * sin + k.YComponent * kv * (1 - cos),
                ZComponent * cos + kxv.ZComponent * sin + k.ZComponent * kv * (1 - cos));
        }

        public void ConstructDifference(IPoint point1, IPoint point2)
        {
            SetComponents(point1.X - point2.X, point1.Y - point2.Y, point1.Z - point2.Z);
        }

        public void ConstructCrossProduct(IVector vector1, IVector vector2)
        {
            IVector3D a = (IVector3D)vector1, b = (IVector3D)vector2;
            SetComponents(a.YComponent * b.ZComponent - a.ZComponent * b.YComponent,
                a.ZComponent * b.XComponent - a.XComponent * b.ZComponent,
                a.XComponent * b.YComponent - a.YComponent * b.XComponent);
        }

        public IVector CrossProduct(IVector other)
        {
            Vector3DClass result = new Vector3DClass();
            result.ConstructCrossProduct(this, other);
            return result;
        }

        internal static Vector3DClass Make(double x, double y, double z)
        {
            Vector3DClass vector = new Vector3DClass();
            vector.SetComponents(x, y, z);
            return vector;
        }
    }

    public interface IEnvelope
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double ZMin { get; set; }
        double ZMax { get; set; }
        double Width { get; }
        double Height { get; }
        double Depth { get; }
        void PutCoords(double xMin, double yMin, double xMax, double yMax);
        void QueryCoords(out double xMin, out double yMin, out double xMax, out double yMax);
        void CenterAt(IPoint center);
        /// <summary>Grows the envelope about its centre, by the ratios dx and dy or by those distances.</summary>
        void Expand(double dx, double dy, bool asRatio);
    }

    public class EnvelopeClass : IEnvelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
        public double ZMin { get; set; }
        public double ZMax { get; set; }
        public double Width => XMax - XMin;
        public double Height => YMax - YMin;
        public double Depth => ZMax - ZMin;

        public void PutCoords(double xMin, double yMin, double xMax, double yMax)
        {
            XMin = xMin; YMin = yMin; XMax = xMax; YMax = yMax;
        }

        public void QueryCoords(out double xMin, out double yMin, out double xMax, out double yMax)
        {
            xMin = XMin; yMin = YMin; xMax = XMax; yMax = YMax;
        }

        public void CenterAt(IPoint center)
        {
            double halfWidth = Width / 2, halfHeight = Height / 2;
            PutCoords(center.X - halfWidth, center.Y - halfHeight, center.X + halfWidth, center.Y + halfHeight);
        }

        public void Expand(double dx, double dy, bool asRatio)
        {
            // With asRatio false, this moves each side out by dx/2 and dy/2. ArcGIS moves each
            // side by the full dx and dy.
            double growX = asRatio ? Width * (dx - 1) / 2 : dx / 2;
            double growY = asRatio ? Height * (dy - 1) / 2 : dy / 2;
            PutCoords(XMin - growX, YMin - growY, XMax + growX, YMax + growY);
        }

        internal static EnvelopeClass Copy(IEnvelope source)
        {
            EnvelopeClass copy = new EnvelopeClass { ZMin = source.ZMin, ZMax = source.ZMax };
            copy.PutCoords(source.XMin, source.YMin, source.XMax, source.YMax);
            return copy;
        }
    }
}
