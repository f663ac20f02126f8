/*
 * Checks the MatrixOps helpers on hand-picked inputs: axis-angle rotation with a scale, the cross
 * product, look-at matrices with inversion and decomposition, and vector normalization. Each check
 * includes the near-zero case.
 */
using System;
using Xunit;

namespace ArcGIS3DxWare.Tests
{
    public class MatrixOpsTests
    {
        [Fact]
        public void AnAxisTurnsByItsLengthTimesTheScaleAndANearZeroAxisIsNoTurn()
        {
            // Axis (0, 0, 0.5) with scale 2 turns by 1 radian about Z, so (1, 0, 0) must map to
            // cos 1 in X with unit length in the XY plane. The sign of Y is not checked.
            double[,] turn = MatrixOps.ArbitraryAxisToMatrix(new[] { 0, 0, 0.5 }, 2);
            double[] turned = MatrixOps.Mult13x33(new double[] { 1, 0, 0 }, turn);
            Assert.Equal(Math.Cos(1), turned[0], 12);
            Assert.Equal(1, Math.Sqrt(turned[0] * turned[0] + turned[1] * turned[1]), 12);
            Assert.Equal(0, turned[2], 12);
            // The identity is expected for axis length 5e-5 even at scale 1000, where length times
            // scale would be 0.05 radian.
            Assert.Equal(MatrixOps.MakeIdentityMatrix(), MatrixOps.ArbitraryAxisToMatrix(new[] { 0, 0, 5e-5 }, 1000));
            Assert.Equal(new double[] { 0, 0, 1 }, MatrixOps.CrossProduct(new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }));
        }

        [Fact]
        public void ALookAtMatrixInvertsAndGivesBackTheEyeWithTheTargetOneUnitAhead()
        {
            double[,] lookAt = MatrixOps.LookAtUpVectorToMatrix(new double[] { 1, 2, 3 }, new double[] { 1, 2, 13 }, new double[] { 0, 1, 0 });
            double[,] product = MatrixOps.Mult44x44(lookAt, MatrixOps.InvertMatrix(lookAt));
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    Assert.Equal(i == j ? 1 : 0, product[i, j], 12);

            double[] eye = new double[3], target = new double[3], up = new double[3];
            MatrixOps.MatrixToLookAtUpVector(lookAt, ref eye, ref target, ref up);
            Assert.Equal(new double[] { 1, 2, 3 }, eye);
            // The recovered target lies one unit ahead of the eye, (1, 2, 4), not at the given (1,
            // 2, 13).
            Assert.Equal(new double[] { 1, 2, 4 }, target);
            Assert.Equal(new double[] { 0, 1, 0 }, up);
        }

        [Fact]
        public void NormalizeVectorScalesToUnitLengthAndLeavesAZeroVectorZero()
        {
            Assert.Equal(new[] { 0.6, 0.8, 0 }, MatrixOps.NormalizeVector(new double[] { 3, 4, 0 }));
            // A vector of length 1e-6 counts as zero and comes back all zeros rather than as (0,
            // 0, 1).
            Assert.Equal(new double[] { 0, 0, 0 }, MatrixOps.NormalizeVector(new double[] { 0, 0, 1e-6 }));
        }
    }
}
