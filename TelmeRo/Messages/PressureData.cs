/*
 * Carries a port number with two pressure estimates, both in kPa.
 */
namespace TelmeRo.Messages
{
    public class PressureData
    {
        public int Port { get; set; }
        public double PressureSensorEstimate_kPa { get; set; }
        public double PressureEstimate_kPa { get; set; }

    }
}
