/*
 * Smooths a stream of samples one at a time with a recursive filter whose coefficient set is fixed
 * at construction. The constructor points Acoef and Bcoef at the fast or slow set and allocates
 * the histories; each update call seeds them on the first sample, shifts them, and computes the
 * new output. Each instance owns its history, so each signal needs its own Filter.
 */
namespace TelmeRo.MathExtra
{
    // Digital Filters, used for offset shift and ground drift removal
    // both filters are 5th order IIR, implemented as DF-1

    class Filter
    {
        private bool _isUseFastFilter;

        private bool _isInitialized;
        private const int Ncoef = 5;
        // Fast filter
        private double[] Acoef_fast;
        private double[] Bcoef_fast;
        // slow filter
        private double[] Acoef_slow;
        private double[] Bcoef_slow;
        /// <summary>
        /// Acoef weights current and past inputs, Bcoef weights past outputs; Bcoef[0] is never
        /// read.
        /// </summary>
        private double[] Acoef;
        private double[] Bcoef;

        // input and output states
        private double[] x;
        private double[] y;

        // Constructor:  if the constructor is called with a true, then the
        // fast filter is used, if it is called with a false, then the slow filter
        // is used.  Call constructor in the class that is using the filters
        public Filter(bool isUseFastFilter)
        {
            _isUseFastFilter = isUseFastFilter;
            _isInitialized = false; 
            Acoef_fast = new double[] { 0.0011186464279730694, 0.005593232139865346, 0.011186464279730692, 0.011186464279730692, 0.005593232139865346, 0.0011186464279730694 };
            Bcoef_fast = new double[] { 1, -2.7936706648598237, 3.304276138324568, -2.043902191448632, 0.6559835362332853, -0.08688997955300684 };
            Acoef_slow = new double[] { 8.9435211392e-10, 4.4717605696e-09, 8.9435211392e-09, 8.9435211392e-09, 4.4717605696e-09, 8.9435211392e-10 };
            Bcoef_slow = new double[] { 1, -4.880762494109624, 9.529658687974853, -9.304192613232429, 4.5424628242029454, -0.8871663759966008 };
            if (isUseFastFilter)
            {
                Acoef = Acoef_fast;
                Bcoef = Bcoef_fast;
            }
            else
            {
                Acoef = Acoef_slow;
                Bcoef = Bcoef_slow;
            }
            x = new double[Ncoef + 1];
            y = new double[Ncoef + 1];
        }

        // update the filter output based on the new sample.
        public double update(double sample)
        {
            // if needed for initialization, the first sample is taken to
            // represent the value at dc.
            if (!_isInitialized)
            {
                // Fills indices 0 to 4; the shift below then copies index 4 into 5, so the first
                // output sees all six inputs and outputs equal to the sample instead of zeros.
                for (int i = 0; i < Ncoef; i++)
                {
                    x[i] = sample;
                    y[i] = sample;
                    _isInitialized = true;
                }
            }

            //  shift the old samples
            for (int i = Ncoef; i > 0; i--)
            {
                // Runs from the top down so each value moves before it is overwritten; the old
                // value at index 5 is dropped.
                x[i] = x[i - 1];
                y[i] = y[i - 1];
            }

            // calculate the new output
            x[0] = sample;
            y[0] = Acoef[0] * x[0];
            for (int i = 1; i <= Ncoef; i++)
            {
                // Adds Acoef[i] times past input i and subtracts Bcoef[i] times past output i.
                y[0] += Acoef[i] * x[i] - Bcoef[i] * y[i];
            }
            return y[0];

        }
    }
}
