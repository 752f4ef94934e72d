/*
 * Holds one port's S, S0 and S1 voltage ratios in VpV plus a steady-state high-pressure flag.
 */
namespace TelmeRo.Messages
{
    public class VoltageRatioData
    {
        public int    Port { get; set; }
        public double S_VpV { get; set; }
        public double S0_VpV { get; set; }
        public double S1_VpV { get; set; }
        public bool IsFoundSteadyStatePressureHigh { get; set; }
        
    }
}
