/*
 * Tests measuring cases: the volume is taken from the pressure ratio less the mean apparatus
 * volume, followed by the statistics, undo, the colouring of rows by status, and the CSV export.
 * xUnit creates a new instance for each test, so every test starts from the constructor's
 * calibration and a fresh series. Setting the calibration values writes the calibration file,
 * which is why that file is wrapped for the life of each test.
 */
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Configuration;
using TelmeRo.Messages;
using TelmeRo.Models;
using TelmeRo.Services;
using TelmeRo.ViewModels;
using Xunit;

namespace TelmeRo.Tests
{
    // Jobs 6, 7 and 12: measuring cases, undoing the last one, and the data file
    public class CaseVolumeTests : IDisposable
    {
        /// <summary>
        /// Disposed in Dispose, after the configuration below has written to the calibration file.
        /// </summary>
        private readonly SavedSettingsFiles _calibrationFile = new(SavedSettingsFiles.CalibrationFile);
        private readonly CaseVolumeModel _caseVolumeModel = new();

        public CaseVolumeTests()
        {
            // Apparatus volumes of 40 and 42 give a mean of 41 gr H2O, which every expected volume
            // below subtracts.
            var calibrationConfiguration = new CalibrationConfiguration
            {
                ApparatusVolume1_grH2O = 40.0,
                ApparatusVolume2_grH2O = 42.0
            };
            _caseVolumeModel.SetCalibrationConfiguration(calibrationConfiguration);
            _caseVolumeModel.Reset();
        }

        public void Dispose()
        {
            _calibrationFile.Dispose();
        }

        [Fact]
        public void ComputeCaseVolumeTakesTheApparatusOutOfThePressureRatio()
        {
            using var sent = new Received<CaseVolumeDataMessage>();

            // 60.7 gr H2O x 100 kPa / 50 kPa, less the mean apparatus volume of 41 gr H2O
            _caseVolumeModel.ComputeCaseVolume(100000.0, 50000.0);

            // 60.7 × 100000 / 50000 = 121.4, and 121.4 − 41 = 80.4. Since this is the only case,
            // the mean is also 80.4 and exactly one message is sent.
            Assert.Equal(80.4, _caseVolumeModel.CaseVolume_grH2O, 1e-9);
            Assert.True(_caseVolumeModel.IsEstimateReady);
            var data = sent.Messages.Single().Value;
            Assert.Equal(new[] { 80.4 }, data.CaseVolumeList_grH2O, (a, b) => Math.Abs(a - b) < 1e-9);
            Assert.Equal(80.4, data.CaseVolumeMean_grH2O, 1e-9);

            // A differential pressure under 1 Pa counts as 1 Pa
            _caseVolumeModel.ComputeCaseVolume(100000.0, 0.0);
            // Clamped to 1 Pa, this gives 6070000 − 41 = 6069959 instead of a division by zero.
            Assert.Equal(60.7 * 100000.0 - 41.0, _caseVolumeModel.CaseVolume_grH2O, 1e-6);
        }

        [Fact]
        public void ComputeStatisticsGivesMeanMedianDeviationAndExtremes()
        {
            // Mean 123 / 4 = 30.75. The median of 29, 30, 31, 33 is (30 + 31) / 2 = 30.5. The
            // squared deviations sum to 8.75, and sqrt(8.75 / 3) ≈ 1.7078, a sample deviation over
            // n − 1. The minimum is at index 2 and the maximum at index 3, with a spread of 33 −
            // 29 = 4.
            _caseVolumeModel.ComputeStatistics(new List<double> { 30.0, 31.0, 29.0, 33.0 });

            Assert.Equal(30.75, _caseVolumeModel.Mean_grH2O, 1e-12);
            Assert.Equal(30.5, _caseVolumeModel.Median_grH2O, 1e-12);
            Assert.Equal(1.707825127659933, _caseVolumeModel.StandardDeviation_grH2O, 1e-12);
            Assert.Equal((2, 29.0), (_caseVolumeModel.MinVolume_grH2O.index, _caseVolumeModel.MinVolume_grH2O.volume_grH2O));
            Assert.Equal((3, 33.0), (_caseVolumeModel.MaxVolume_grH2O.index, _caseVolumeModel.MaxVolume_grH2O.volume_grH2O));
            Assert.Equal(4.0, _caseVolumeModel.ExtremeSpread_grH2O, 1e-12);

            // With an odd count the middle value is used: the sorted list 29, 30, 31, 32, 33 gives
            // 31.
            _caseVolumeModel.ComputeStatistics(new List<double> { 30.0, 31.0, 29.0, 33.0, 32.0 });
            Assert.Equal(31.0, _caseVolumeModel.Median_grH2O, 1e-12);

            // A single value gives a deviation of 0 rather than a division by zero.
            _caseVolumeModel.ComputeStatistics(new List<double> { 30.0 });
            Assert.Equal((30.0, 30.0, 0.0), (_caseVolumeModel.Mean_grH2O, _caseVolumeModel.Median_grH2O, _caseVolumeModel.StandardDeviation_grH2O));
        }

        [Fact]
        public void UndoLastRemovesTheLastCaseAndRecomputes()
        {
            // The cases measure 80.4, 60.7 × 10 / 6 − 41 ≈ 60.17 and 60.7 × 100 / 45 − 41 ≈ 93.89.
            _caseVolumeModel.ComputeCaseVolume(100000.0, 50000.0);
            _caseVolumeModel.ComputeCaseVolume(100000.0, 60000.0);
            _caseVolumeModel.ComputeCaseVolume(100000.0, 45000.0);
            // The listener starts after the three measurements, so only messages sent by the undo
            // calls are recorded.
            using var sent = new Received<CaseVolumeDataMessage>();

            _caseVolumeModel.UndoLast();
            Assert.Equal(2, _caseVolumeModel.CaseVolumeDataList.Count);
            // After the third case is removed, the current volume is the second case's, and the
            // mean is (80.4 + 60.17) / 2 ≈ 70.28.
            Assert.Equal(60.7 * 10.0 / 6.0 - 41.0, _caseVolumeModel.CaseVolume_grH2O, 1e-9);
            Assert.Equal((80.4 + 60.7 * 10.0 / 6.0 - 41.0) / 2.0, _caseVolumeModel.Mean_grH2O, 1e-9);
            Assert.Equal(_caseVolumeModel.Mean_grH2O, sent.Messages.Last().Value.CaseVolumeMean_grH2O);

            _caseVolumeModel.UndoLast();
            _caseVolumeModel.UndoLast();
            Assert.Equal(0.0, _caseVolumeModel.CaseVolume_grH2O);
            Assert.False(_caseVolumeModel.IsEstimateReady);
            Assert.Empty(_caseVolumeModel.CaseVolumeDataList);

            // Undo on an empty series must not throw; it still sends a message, with an empty list
            // and a mean of 0.
            _caseVolumeModel.UndoLast();
            Assert.Equal(0.0, _caseVolumeModel.Mean_grH2O);
            Assert.Empty(sent.Messages.Last().Value.CaseVolumeList_grH2O);
        }

        [Fact]
        public void UndoLastBeforeTheFirstStartLeavesAnEmptySeries()
        {
            // No Reset call here, so no series has been started.
            var caseVolumeModel = new CaseVolumeModel();

            caseVolumeModel.UndoLast();

            Assert.Empty(caseVolumeModel.CaseVolumeDataList);
            Assert.Equal((0.0, 0.0), (caseVolumeModel.CaseVolume_grH2O, caseVolumeModel.Mean_grH2O));
        }

        [Fact]
        public void CaseVolumeDataTextColoursAndLabelsTheCurrentRowByStatus()
        {
            // Each status message sets the text and colour of the row at CurrentDataIndex.
            var caseVolumeDataText = new CaseVolumeDataText { CurrentDataIndex = 2 };

            foreach (var (status, colour) in new[] { ("Go", "Green"), ("Wait", "Red"), ("Meas", "Purple"), ("Next", "Blue") })
            {
                WeakReferenceMessenger.Default.Send(new StatusMessages(status));
                Assert.Equal(colour, caseVolumeDataText.CaseVolumeDataForeground[2]);
                Assert.Equal(status, caseVolumeDataText.CaseVolumeDataTextCollection[2]);
            }

            // The last row too
            caseVolumeDataText.CurrentDataIndex = caseVolumeDataText.MaxDataCount - 1;
            // The row at MaxDataCount − 1 must still be updated without running past the end.
            WeakReferenceMessenger.Default.Send(new StatusMessages("Go"));
            Assert.Equal("Go", caseVolumeDataText.CaseVolumeDataTextCollection[caseVolumeDataText.MaxDataCount - 1]);
        }

        [Fact]
        public void CaseVolumeExportServiceWritesParametersNotesResultsAndRows()
        {
            var userParametersText = new UserParametersText
            {
                CaliberText = "308 Win",
                BrandText = "Lapua",
                ConditionText = "Fired",
                TrimLengthText = "2.005",
                PrimerText = "CCI BR2",
                NotesText = "Annealed"
            };
            var caseVolumeDataText = new CaseVolumeDataText { MeanText = "56.10", MedianText = "56.05", StandardDeviationText = "0.12" };
            caseVolumeDataText.CaseVolumeDataTextCollection[0] = "56.00";
            // Written to the temp folder and deleted right after it is read, so no data folder is
            // touched.
            string path = Path.Combine(Path.GetTempPath(), "TelmeRoCaseVolumeData.csv");
            var exportService = new CaseVolumeExportService();

            exportService.WriteCaseVolumeDataFile(path, userParametersText, caseVolumeDataText);
            var lines = File.ReadAllLines(path);
            File.Delete(path);

            // Layout: title, date, five parameter lines, an unchecked line, "Notes:", a blank
            // line, the notes, then the results. The file ends with "Data" and ten numbered rows,
            // where unfilled rows show "---".
            Assert.Equal("Case Volume Data", lines[0]);
            Assert.Equal("Date, " + DateTime.Now.ToString("MMM d yyyy"), lines[1]);
            Assert.Equal(new[] { "Caliber, 308 Win", "Brand, Lapua", "Condition, Fired", "Trim Length, 2.005", "Primer, CCI BR2" }, lines[2..7]);
            Assert.Equal(new[] { "Notes:", "", "Annealed" }, lines[8..11]);
            Assert.Contains("Mean (gr H2O), 56.10", lines);
            Assert.Contains("Median (gr H2O), 56.05", lines);
            Assert.Contains("Standard Deviation (gr H2O), 0.12", lines);
            Assert.Equal(new[] { "Data", "1, 56.00", "2, ---" }, lines[^11..^8]);
            Assert.Equal("10, ---", lines[^1]);

            // An empty path must not raise an exception out of the service.
            Assert.Null(Record.Exception(() => exportService.WriteCaseVolumeDataFile("", userParametersText, caseVolumeDataText)));
        }
    }
}
