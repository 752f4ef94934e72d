/*
 * Keeps a sliding window of the last 20 differential-pressure values and fits a straight line to
 * them by least squares to detect when pressure stops changing. AddData shifts each new value in,
 * but the slope only changes when ComputeDataVectorSlope is called. The steady-state checks count
 * calls starting from the first one with a small slope. The Set methods store the latest voltage
 * ratio as the high or low steady-state value and set or clear IsFoundSteadyStatePressureHigh.
 */
using MatrixLibraryDotNet;

namespace TelmeRo.Models
{
    public class DifferentialPressureData
    {
        private const int NUM_DIFF_PRESSURE_MEASUREMENTS = 20;
        private const int SLOPE_COUNT_THRESHOLD_HIGH = 10;
        private const int SLOPE_COUNT_THRESHOLD_LOW = 10;

        private Matrix differentialPressureVector;
        private Matrix leastSquaresMatrix;
        private Matrix pseudoInverseMatrix;

        public int SlopeCount { get; set; }
        public double DifferentialPressureVectorSlope { get; set; }
        public double VoltageRatio { get; set; }
        public double VoltageRatioAtSteadyStateLow { get; set; }
        public double VoltageRatioAtSteadyStateHigh { get; set; }
        public double DifferentialPressure_Pa { get; set; }

        public bool IsFoundSteadyStatePressureHigh { get; set; } = false;

        public DifferentialPressureData()
        {
            DifferentialPressureVectorSlope = 0.0;
            differentialPressureVector = new Matrix(NUM_DIFF_PRESSURE_MEASUREMENTS, 1);
            leastSquaresMatrix = new Matrix(NUM_DIFF_PRESSURE_MEASUREMENTS, 2);

            for (int index = 0;index < NUM_DIFF_PRESSURE_MEASUREMENTS;index++)
            {
                // Row i is [i, 1]: column 0 is the sample index used as time and column 1 the
                // intercept term. The fit therefore yields the slope first, then the intercept.
                leastSquaresMatrix[index,0] = index;
                leastSquaresMatrix[index,1] = 1.0;
            }
            // (A^T A)^-1 A^T is computed once because A never changes. Multiplying it by the data
            // vector gives the least-squares [slope, intercept].
            pseudoInverseMatrix = (leastSquaresMatrix.transpose() * leastSquaresMatrix).inverse() * leastSquaresMatrix.transpose();
        }

        public void AddData(double data_Pa, double data_VpV)
        {
            DifferentialPressure_Pa = data_Pa;
            VoltageRatio = data_VpV;
            UpdateDataVector(DifferentialPressure_Pa);
        }


        public void SetVoltageRatioAtSteadyStateHigh()
        {
            VoltageRatioAtSteadyStateHigh = VoltageRatio;
            IsFoundSteadyStatePressureHigh = true;
        }

        public void SetVoltageRatioAtSteadyStateLow()
        {
            VoltageRatioAtSteadyStateLow = VoltageRatio;
            IsFoundSteadyStatePressureHigh = false;
        }

        public void UpdateDataVector(double data)
        {
            // shift old data, add new data.
            for (int index =0; index < NUM_DIFF_PRESSURE_MEASUREMENTS-1;index++)
            {
                // The oldest value at index 0 is dropped. The newest always sits at index 19,
                // matching the largest time index in the fit.
                differentialPressureVector[index] = differentialPressureVector[index + 1];
            }
            differentialPressureVector[NUM_DIFF_PRESSURE_MEASUREMENTS - 1] = data;
        }

        public void ComputeDataVectorSlope()
        {
            Matrix slope = pseudoInverseMatrix* differentialPressureVector;
            // The slope is in Pa per sample; a window rising by 1 Pa each sample gives 1.0.
            DifferentialPressureVectorSlope = slope[0];
        }

        public void ResetDifferentialPressureVectorSlope()
        {
            DifferentialPressureVectorSlope = 0.0;
        }

        public bool CheckSteadyStatePressureHigh()
        {
            // Counting starts only when the slope is under 2 Pa per sample. After that every call
            // counts regardless of slope, and the check turns true from the 11th counted call.
            // This class never resets SlopeCount.
            if (SlopeCount == 0 && Math.Abs(DifferentialPressureVectorSlope) < 2.0)
            {
                SlopeCount++;
            }
            else if (SlopeCount > 0)
            {
                SlopeCount++;
            }

            return (SlopeCount > SLOPE_COUNT_THRESHOLD_HIGH);
        }

        public bool CheckSteadyStatePressureLow()
        {
            // Counts like the high check but starts only below 1 Pa per sample. Both checks share
            // SlopeCount, so a count left over from one carries into the other.
            if (SlopeCount == 0 && Math.Abs(DifferentialPressureVectorSlope) < 1.0)
            {
                SlopeCount++;
            }
            else if (SlopeCount > 0)
            {
                SlopeCount++;
            }

            return (SlopeCount > SLOPE_COUNT_THRESHOLD_LOW);
        }
    }
}
