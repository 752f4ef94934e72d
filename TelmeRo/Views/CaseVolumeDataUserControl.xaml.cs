/*
 * Shows the measured-data rows as text blocks built in code, each bound by index to the text and
 * colour lists of the shared view model, and adds new rows whenever the view model calls its
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TelmeRo.ViewModels;

namespace TelmeRo.Views
{
    public partial class CaseVolumeDataUserControl : UserControl
    {
        /// <summary>
        /// Taken from the application resources, so this control shares one view model instance
        /// with the rest of the window.
        /// </summary>
        private readonly CaseVolumeDataViewModel _caseVolumeDataViewModel;

        public CaseVolumeDataUserControl()
        {
            InitializeComponent();

            _caseVolumeDataViewModel = (CaseVolumeDataViewModel)Application.Current.Resources["CaseVolumeDataViewModel"];
            AddRows();

            // Rows are added on the sensors' thread
            _caseVolumeDataViewModel.Handler = () => Dispatcher.InvokeAsync(AddRows);
        }

        // One row for each data text not yet shown, in its foreground colour
        private void AddRows()
        {
            // Starting at the current child count means repeated calls add only the missing rows.
            // Row i = 0 is labelled "1: " followed by its text.
            for (int i = RowsPanel.Children.Count; i < _caseVolumeDataViewModel.CaseVolumeDataText.CaseVolumeDataTextCollection.Count; i++)
            {
                var row = new TextBlock();
                row.SetBinding(TextBlock.TextProperty, new Binding($"CaseVolumeDataTextCollection[{i}]") { StringFormat = $"{i + 1}: {{0}}" });
                row.SetBinding(TextBlock.ForegroundProperty, new Binding($"CaseVolumeDataForeground[{i}]"));
                RowsPanel.Children.Add(row);
            }
        }
    }
}
