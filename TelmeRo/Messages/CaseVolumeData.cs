/*
 * Holds a list of case volume values and a mean, both in grH2O; the constructor stores the mean as
 * given rather than computing it.
 */
namespace TelmeRo.Messages
{
    public class CaseVolumeData
    {
        public List<double> CaseVolumeList_grH2O { get; set; }
        public double      CaseVolumeMean_grH2O { get; set; }

        public CaseVolumeData(List<double> caseVolumeList_grH2O, double mean_grH2O)
        {
            CaseVolumeList_grH2O = caseVolumeList_grH2O;
            CaseVolumeMean_grH2O = mean_grH2O;
        }
    }
}
