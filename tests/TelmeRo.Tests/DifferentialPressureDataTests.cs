/*
 * Checks DifferentialPressureData in three ways: its least-squares slope over only the newest
 * twenty readings, the Matrix dot product, and the high and low steady-state checks. Those checks
 * count calls once a small slope appears and return true only after the count passes ten. The
 * tests use only AddData, ComputeDataVectorSlope, the slope property, SlopeCount and the two
 * checks.
 */
using MatrixLibraryDotNet;
using TelmeRo.Models;
using Xunit;

namespace TelmeRo.Tests
{
    // Job 13: the least-squares slope of the last 20 differential pressures, and the steady-state counts
    public class DifferentialPressureDataTests
    {
        [Fact]
        public void ComputeDataVectorSlopeGivesTheSlopeOfTheLastTwentyPressures()
        {
            var differentialPressureData = new DifferentialPressureData();
            for (int i = 0; i < 30; i++)
            {
                // The first ten values are 5000 and the other twenty fall by 2.5 per sample (975,
                // 972.5 … 927.5). A slope of exactly -2.5 therefore proves the 5000s were left out
                // of the fit.
                differentialPressureData.AddData(i < 10 ? 5000.0 : 1000.0 - 2.5 * i, 0.1);
            }

            differentialPressureData.ComputeDataVectorSlope();

            Assert.Equal(-2.5, differentialPressureData.DifferentialPressureVectorSlope, 1e-9);
        }

        [Fact]
        public void MatrixVectorMultiplyDotGivesTheDotProductOfTwoColumns()
        {
            var column = new Matrix(new[] { 1.0, 2.0, 3.0 }, 3, 1);

            // 1*4 + 2*5 + 3*6 = 32, returned as a 1 by 1 matrix.
            var dotProduct = column.vectorMultiply(new Matrix(new[] { 4.0, 5.0, 6.0 }, 3, 1), "Dot");

            Assert.Equal((1, 1, 32.0), (dotProduct.nrows, dotProduct.ncols, dotProduct[0, 0]));
        }

        [Theory]
        [InlineData(true, 1.9, 2.1)]
        [InlineData(false, 0.9, 1.1)]
        public void SteadyStateIsFoundAfterMoreThanTenCountsStartedByASmallSlope(bool isHigh, double smallSlope, double largeSlope)
        {
            var differentialPressureData = new DifferentialPressureData();
            bool Check() => isHigh ? differentialPressureData.CheckSteadyStatePressureHigh() : differentialPressureData.CheckSteadyStatePressureLow();

            // Twenty checks at the large slope never start counting, so SlopeCount stays at 0.
            differentialPressureData.DifferentialPressureVectorSlope = largeSlope;
            for (int i = 0; i < 20; i++)
            {
                Assert.False(Check());
            }
            Assert.Equal(0, differentialPressureData.SlopeCount);

            differentialPressureData.DifferentialPressureVectorSlope = -smallSlope;
            for (int i = 0; i < 10; i++)
            {
                Assert.False(Check());
                // Only the first check sees the small slope. Once counting has started, the large
                // slope no longer resets it, so the eleventh call is the first to return true.
                differentialPressureData.DifferentialPressureVectorSlope = largeSlope;
            }
            Assert.True(Check());
        }
    }
}
