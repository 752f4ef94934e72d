/*
 * Pairs an index with a volume in grH2O; the constructor copies both arguments into its
 * properties.
 */
namespace TelmeRo.Models
{
    public class CaseVolumeSample
    {
        public int index { get; set; }
        public double volume_grH2O { get; set; }

        public CaseVolumeSample(int index, double volume_grH2O )
        {
            this.index = index;
            this.volume_grH2O = volume_grH2O;
        }
    }
}
