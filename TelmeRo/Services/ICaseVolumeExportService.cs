/*
 * Contract for writing one run's measurements to a named file. It takes the user parameters and
 * the case volume results, both already prepared as text objects.
 */
using TelmeRo.ViewModels;

namespace TelmeRo.Services
{
    /// <summary>
    /// Provides a function that creates a text file that contains the measurement data
    /// to a disk file.  The data are saved as tokenized rows - comma separated values.
    /// The reason for csv is the data can easily be imported into Excel.
    /// </summary>
    public interface ICaseVolumeExportService
    {
        void WriteCaseVolumeDataFile(string dataFileName, UserParametersText userParametersText, CaseVolumeDataText caseVolumeDataText);
    }
}
