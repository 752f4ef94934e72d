/*
 * Writes one case volume measurement session to a plain-text file as comma-separated label and
 * value lines. The file holds a header with the date and the user's cartridge parameters, then the
 * free-form notes, then summary statistics in grains of water, and finally every measured volume
 * numbered from 1. All values arrive already formatted as text, so the method only joins strings
 * and does no arithmetic.
 */
using TelmeRo.ViewModels;
using System;
using System.IO;

namespace TelmeRo.Services
{
    public class CaseVolumeExportService: ICaseVolumeExportService
    {
        public void WriteCaseVolumeDataFile(string dataFileName, UserParametersText userParametersText, CaseVolumeDataText caseVolumeDataText)
        {
            // A missing file name or either text object makes the call a silent no-op, so no file
            // is created or truncated.
            if (string.IsNullOrEmpty(dataFileName) || userParametersText == null || caseVolumeDataText == null) { return; }
            // The month abbreviation and the digits follow the current culture, because no format
            // provider is passed.
            string date = DateTime.Now.ToString("MMM d yyyy");

            // This StreamWriter constructor overwrites an existing file, and the using block
            // flushes and closes it even if a write throws.
            using (StreamWriter fs = new StreamWriter(dataFileName))
            {
                fs.WriteLine("Case Volume Data");
                fs.WriteLine("Date, " + date);
                fs.WriteLine("Caliber, " + userParametersText.CaliberText);
                fs.WriteLine("Brand, " + userParametersText.BrandText);
                fs.WriteLine("Condition, " + userParametersText.ConditionText);
                fs.WriteLine("Trim Length, " + userParametersText.TrimLengthText);
                fs.WriteLine("Primer, " + userParametersText.PrimerText);
                fs.WriteLine("");
                fs.WriteLine("Notes:");
                fs.WriteLine("");
                // Write rather than WriteLine keeps the notes exactly as typed, so the next
                // WriteLine ends the last note line and the one after it leaves a blank line.
                fs.Write(userParametersText.NotesText);
                fs.WriteLine("");
                fs.WriteLine("");
                fs.WriteLine("Results");
                fs.WriteLine("");
                fs.WriteLine("Mean (gr H2O), " + caseVolumeDataText.MeanText);
                fs.WriteLine("Median (gr H2O), " + caseVolumeDataText.MedianText);
                fs.WriteLine("Standard Deviation (gr H2O), " + caseVolumeDataText.StandardDeviationText);
                fs.WriteLine("Min Volume (gr H2O), " + caseVolumeDataText.MinVolumeText);
                fs.WriteLine("Max Volume (gr H2O), " + caseVolumeDataText.MaxVolumeText);
                fs.WriteLine("Extreme Spread (gr H2O), " + caseVolumeDataText.ExtremeSpreadText);
                fs.WriteLine("");
                fs.WriteLine("Data");

                int n = 1;
                // The null-conditional turns Count into a nullable int, and comparing an int with
                // null is false, so a null collection writes no data rows instead of throwing.
                for (int index = 0; index < caseVolumeDataText.CaseVolumeDataTextCollection?.Count; ++index)
                {
                    // n stays one ahead of index, so the first row reads "1, " followed by the
                    // first volume.
                    fs.WriteLine(n++ + ", " + caseVolumeDataText.CaseVolumeDataTextCollection[index]);
                }
            }
        }
    }
}
