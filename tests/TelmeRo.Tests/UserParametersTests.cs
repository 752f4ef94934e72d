/*
 * Tests what UserParametersViewModel does with the user parameters. It sends the sample size as a
 * SampleSizeMessage and keeps the remembered combo box lists in files with the typed entry first.
 * It also builds a numbered data file path under PATH_STRING_ROOT for each caliber, brand and day.
 * Every test snapshots the four list files first and restores them on Dispose, since the view
 * model reads and rewrites them.
 */
using TelmeRo.Messages;
using TelmeRo.ViewModels;
using Xunit;

namespace TelmeRo.Tests
{
    // Job 4: what the Start button does with the user parameters
    public class UserParametersTests
    {
        private static SavedSettingsFiles SaveLists() => new(
            SavedSettingsFiles.ListFile("Calibers.txt"), SavedSettingsFiles.ListFile("Brands.txt"),
            SavedSettingsFiles.ListFile("Conditions.txt"), SavedSettingsFiles.ListFile("Primers.txt"));

        [Fact]
        public void UpdateSampleSizeSendsTheTypedSizeOrTheDefault()
        {
            using var lists = SaveLists();
            var viewModel = new UserParametersViewModel();
            // Created after the view model, so only messages from the two UpdateSampleSize calls
            // are counted.
            using var sent = new Received<SampleSizeMessage>();

            viewModel.UserParametersText.SampleSizeText = "25";
            viewModel.UpdateSampleSize();

            // Text that is no number sends the default size
            viewModel.UserParametersText.SampleSizeText = "twenty";
            viewModel.UpdateSampleSize();

            Assert.Equal(new[] { 25, UserParametersViewModel.DEFAULT_SAMPLE_SIZE }, sent.Messages.Select(message => message.Value.SampleSize));
        }

        [Fact]
        public void UpdateCollectionsComboBoxPutsTheTypedCaliberFirstAndRemembersTheList()
        {
            using var lists = SaveLists();
            File.WriteAllLines(SavedSettingsFiles.ListFile("Calibers.txt"), new[] { "308 Win", "223 Rem", "", "6.5 Creedmoor" });
            var viewModel = new UserParametersViewModel();

            viewModel.UserParametersText.CaliberText = "223 Rem";
            // The typed caliber moves to the front without a duplicate, and the blank line is
            // dropped. The other entries keep their order, and the result is written back to
            // Calibers.txt.
            viewModel.UpdateCollectionsComboBox(UserCollections.calibers);

            var expected = new[] { "223 Rem", "308 Win", "6.5 Creedmoor" };
            Assert.Equal(expected, viewModel.UserParametersText.CalibersCollection);
            Assert.Equal(expected, File.ReadAllLines(SavedSettingsFiles.ListFile("Calibers.txt")));
        }

        [Fact]
        public void SetDataFileNameNumbersTheFilesOfTheDayAndFallsBackToDefaults()
        {
            using var lists = SaveLists();
            var viewModel = new UserParametersViewModel();
            string date = DateTime.Now.ToString("MMM d yyyy");
            string folder = UserParametersViewModel.PATH_STRING_ROOT + @"TelmeRoTestCaliber\TelmeRoTestBrand\" + date + @"\";
            // Removing today's test folder makes the numbering start at 1.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }

            // The trailing period is dropped from both the folder name and the file name. The
            // double space after CaseVolumeData is part of the expected name.
            viewModel.UserParametersText.CaliberText = "TelmeRoTestCaliber.";
            viewModel.UserParametersText.BrandText = "TelmeRoTestBrand";
            viewModel.SetDataFileName();
            Assert.Equal(folder + "CaseVolumeData  TelmeRoTestCaliber TelmeRoTestBrand 1.csv", viewModel.DataFileName);

            // Writing here only works because SetDataFileName created the folder. A file numbered
            // 1 already in it makes the next call pick 2.
            File.WriteAllText(Path.Combine(folder, "CaseVolumeData  TelmeRoTestCaliber TelmeRoTestBrand 1.csv"), "");
            viewModel.SetDataFileName();
            Assert.Equal(folder + "CaseVolumeData  TelmeRoTestCaliber TelmeRoTestBrand 2.csv", viewModel.DataFileName);
            Directory.Delete(folder, true);

            viewModel.UserParametersText.CaliberText = "";
            viewModel.UserParametersText.BrandText = null;
            // Empty text and null text both fall back to DefaultCaliber and DefaultBrand.
            viewModel.SetDataFileName();
            Assert.Equal(UserParametersViewModel.PATH_STRING_ROOT + @"DefaultCaliber\DefaultBrand\" + date + @"\CaseVolumeData  DefaultCaliber DefaultBrand 1.csv",
                viewModel.DataFileName);
        }
    }
}
