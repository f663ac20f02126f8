/*
 * Provides the 4x4 and 3-vector math for camera placement. Vectors are rows that multiply on the
 * left of a matrix, the rotation sits in the upper-left 3x3 block, and the translation is in row
 * 3. LookAtUpVectorToMatrix builds a camera-to-world matrix and returns its rigid inverse from
 * InvertMatrix, and MatrixToLookAtUpVector reverses this with the same inverse. Methods that
 * return arrays allocate new ones; only MatrixToLookAtUpVector writes into arrays the caller
 * supplies.
 */
using System;

namespace ArcGIS3DxWare
{
    class MatrixOps
    {

        /// <summary>
        /// Threshold on the length of the rotation vector given to ArbitraryAxisToMatrix; that
        /// length is the angle in radians, so anything shorter yields the identity instead of a
        /// division by a near-zero length.
        /// </summary>
        const double MIN_RADIANS = 0.0001;

        /// <summary>
        /// Row-by-column product m1 × m2; with row vectors, the result applies m1 first and then
        /// m2.
        /// </summary>
        public static double[,] Mult44x44(double[,] m1, double[,] m2)
        {
            double[,] result = new double[4, 4];

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    result[i, j] = m1[i, 0] * m2[0, j] + m1[i, 1] * m2[1, j] + m1[i, 2] * m2[2, j] + m1[i, 3] * m2[3, j];
                }
            }

            return result;
        }

        /// <summary>
        /// Multiplies the row vector v by the upper-left 3x3 of m, so only the rotation applies; a
        /// 4x4 array works too, with its row and column 3 ignored.
        /// </summary>
        public static double[] Mult13x33(double[] v, double[,] m)
        {
            double[] result = new double[3];

            result[0] = v[0] * m[0, 0] + v[1] * m[1, 0] + v[2] * m[2, 0];
            result[1] = v[0] * m[0, 1] + v[1] * m[1, 1] + v[2] * m[2, 1];
            result[2] = v[0] * m[0, 2] + v[1] * m[1, 2] + v[2] * m[2, 2];

            return result;
        }

        public static double[,] CopyMatrix4x4(double[,] source)
        {
            double[,] result = new double[4, 4];

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    result[i, j] = source[i, j];
                }
            }

            return result;
        }

        /// <summary>
        /// Right-handed cross product v1 × v2, for example (1,0,0) × (0,1,0) = (0,0,1).
        /// </summary>
        public static double[] CrossProduct(double[] v1, double[] v2)
        {
            double[] result = new double[3];

            result[0] = v1[1] * v2[2] - v2[1] * v1[2];
            result[1] = v1[2] * v2[0] - v2[2] * v1[0];
            result[2] = v1[0] * v2[1] - v2[0] * v1[1];

            return result;
        }

        /// <summary>
        /// The direction of arbaxis is the rotation axis and its length, times rot_scale, is the
        /// angle in radians: arbaxis (0,0,0.2) with rot_scale 0.5 rotates 0.1 radians about z. The
        /// unscaled length is used for normalizing before it is scaled.
        /// </summary>
        public static double[,] ArbitraryAxisToMatrix(double[] arbaxis, double rot_scale)
        {
            double[,] result = new double[4, 4];

            double len = Math.Sqrt(arbaxis[0] * arbaxis[0] + arbaxis[1] * arbaxis[1] + arbaxis[2] * arbaxis[2]);

            if (Math.Abs(len) < MIN_RADIANS)
            {
                result = MakeIdentityMatrix();
                return result;
            }

            double s = 1 / len;
            double x = arbaxis[0] * s;
            double y = arbaxis[1] * s;
            double z = arbaxis[2] * s;

            len *= rot_scale;
            double sin0 = Math.Sin(len);
            double cos0 = Math.Cos(len);
            double tmp = 1 - cos0;
            double xtmp = x * tmp;
            double ytmp = y * tmp;
            double ztmp = z * tmp;
            double xsin = x * sin0;
            double ysin = y * sin0;
            double zsin = z * sin0;

            // Axis-angle terms: each diagonal entry is the squared axis component times (1 - cos)
            // plus cos, and the off-diagonal entries add or subtract sin terms to the (1 - cos)
            // products; row and column 3 stay identity, so there is no translation.
            result[0, 0] = x * xtmp + cos0;
            result[0, 1] = y * xtmp - zsin;
            result[0, 2] = z * xtmp + ysin;
            result[0, 3] = 0;

            result[1, 0] = x * ytmp + zsin;
            result[1, 1] = y * ytmp + cos0;
            result[1, 2] = z * ytmp - xsin;
            result[1, 3] = 0;

            result[2, 0] = x * ztmp - ysin;
            result[2, 1] = y * ztmp + xsin;
            result[2, 2] = z * ztmp + cos0;
            result[2, 3] = 0;

            result[3, 0] = 0;
            result[3, 1] = 0;
            result[3, 2] = 0;
            result[3, 3] = 1;

            return result;
        }

        /// <summary>
        /// Inverts only rigid transforms: the 3x3 block is transposed, which inverts it only when
        /// it is orthonormal, and column 3 is set to (0,0,0,1) whatever the input holds.
        /// </summary>
        public static double[,] InvertMatrix(double[,] m)
        {
            double[,] result = new double[4, 4];

            result[0, 0] = m[0, 0];
            result[0, 1] = m[1, 0];
            result[0, 2] = m[2, 0];

            result[1, 0] = m[0, 1];
            result[1, 1] = m[1, 1];
            result[1, 2] = m[2, 1];

            result[2, 0] = m[0, 2];
            result[2, 1] = m[1, 2];
            result[2, 2] = m[2, 2];

            result[0, 3] = 0.0;
            result[1, 3] = 0.0;
            result[2, 3] = 0.0;
            result[3, 3] = 1.0;

            // Translation: invert by adjusting for the object rotation
            result[3, 0] = -(m[3, 0] * m[0, 0]) - m[3, 1] * m[0, 1] - m[3, 2] * m[0, 2];
            // Each entry is minus the dot product of m's translation row with the matching row of
            // its rotation block, which is -t × Rᵀ.
            result[3, 1] = -(m[3, 0] * m[1, 0]) - m[3, 1] * m[1, 1] - m[3, 2] * m[1, 2];
            result[3, 2] = -(m[3, 0] * m[2, 0]) - m[3, 1] * m[2, 1] - m[3, 2] * m[2, 2];

            return result;
        }

        /// <summary>
        /// Rows of the camera matrix are x = y × z, the normalized up vector, the unit direction
        /// from target to eye, and the eye itself. Up is not re-orthogonalized, so the result is an
        /// exact inverse only when up_vector is perpendicular to the view direction. Eye (0,0,10),
        /// target (0,0,0) and up (0,1,0) give an identity rotation and the translation (0,0,-10).
        /// </summary>
        public static double[,] LookAtUpVectorToMatrix(double[] looking_from_pt, double[] looking_at_pt, double[] up_vector)
        {
            double[,] cam_mtx = new double[4, 4];

            cam_mtx[3, 0] = looking_from_pt[0];
            cam_mtx[3, 1] = looking_from_pt[1];
            cam_mtx[3, 2] = looking_from_pt[2];

            cam_mtx[2, 0] = looking_from_pt[0] - looking_at_pt[0];
            cam_mtx[2, 1] = looking_from_pt[1] - looking_at_pt[1];
            cam_mtx[2, 2] = looking_from_pt[2] - looking_at_pt[2];

            double[] z_axis = new double[3];
            z_axis[0] = cam_mtx[2, 0]; z_axis[1] = cam_mtx[2, 1]; z_axis[2] = cam_mtx[2, 2];
            // If eye and target coincide, NormalizeVector returns a zero z axis, and the cross
            // product then makes x zero as well.
            z_axis = NormalizeVector(z_axis);
            cam_mtx[2, 0] = z_axis[0]; cam_mtx[2, 1] = z_axis[1]; cam_mtx[2, 2] = z_axis[2];

            cam_mtx[1, 0] = up_vector[0];
            cam_mtx[1, 1] = up_vector[1];
            cam_mtx[1, 2] = up_vector[2];

            double[] y_axis = new double[3];
            y_axis[0] = cam_mtx[1, 0]; y_axis[1] = cam_mtx[1, 1]; y_axis[2] = cam_mtx[1, 2];
            y_axis = NormalizeVector(y_axis);
            cam_mtx[1, 0] = y_axis[0]; cam_mtx[1, 1] = y_axis[1]; cam_mtx[1, 2] = y_axis[2];

            double[] x_axis = CrossProduct(y_axis, z_axis);

            cam_mtx[0, 0] = x_axis[0];
            cam_mtx[0, 1] = x_axis[1];
            cam_mtx[0, 2] = x_axis[2];

            return InvertMatrix(cam_mtx);
        }

        public static void MatrixToLookAtUpVector(double[,] m, ref double[] looking_from_pt, ref double[] looking_at_pt, ref double[] up_vector)
        {
            double[,] inv = InvertMatrix(m);

            looking_from_pt[0] = inv[3, 0];
            looking_from_pt[1] = inv[3, 1];
            looking_from_pt[2] = inv[3, 2];

            looking_at_pt[0] = looking_from_pt[0] - inv[2, 0];
            looking_at_pt[1] = looking_from_pt[1] - inv[2, 1];
            looking_at_pt[2] = looking_from_pt[2] - inv[2, 2];

            up_vector[0] = inv[1, 0];
            up_vector[1] = inv[1, 1];
            up_vector[2] = inv[1, 2];
        }

        public static double[,] MakeIdentityMatrix()
        {
            return new double[,] {{1.0, 0.0, 0.0, 0.0},
                                  {0.0, 1.0, 0.0, 0.0},
                                  {0.0, 0.0, 1.0, 0.0},
                                  {0.0, 0.0, 0.0, 1.0}};
        }

        public static double Square(double v)
        {
            return (v * v);
        }

        /// <summary>
        /// A squared length within 1e-5 of 1 is copied unchanged, one within 1e-5 of 0 gives the
        /// zero vector instead of a division by zero, and any other vector is divided by its
        /// length, so (3,4,0) becomes (0.6,0.8,0).
        /// </summary>
        public static double[] NormalizeVector(double[] vector)
        {
            double len;
            double[] normal = new double[3];

            len = Square(vector[0]) + Square(vector[1]) + Square(vector[2]);

            if (Math.Abs(len - 1.0) < 1e-5)
            {
                normal[0] = vector[0];
                normal[1] = vector[1];
                normal[2] = vector[2];
            }
            else if (Math.Abs(len) < 1e-5)
            {
                // Return zero vector
                normal[0] = 0;
                normal[1] = 0;
                normal[2] = 0;
            }
            else
            {
                len = Math.Sqrt(len);
                normal[0] = vector[0] / len;
                normal[1] = vector[1] / len;
                normal[2] = vector[2] / len;
            }

            return normal;
        }
    }
}
