/*
 * Code-behind for the case count dialog. It fetches the shared view model from the application
 * resources and turns on its status messages; the OK button sends the case count message and then
 * closes the window.
 */
using System.Windows;
using TelmeRo.ViewModels;

namespace TelmeRo
{
    public partial class CaseCountWindowView : Window
    {
        private readonly CaseCountWindowViewModel _caseCountWindowViewModel;

        public CaseCountWindowView()
        {
            InitializeComponent();

            _caseCountWindowViewModel = (CaseCountWindowViewModel)Application.Current.Resources["CaseCountWindowViewModel"];
            _caseCountWindowViewModel.ActivateStatusMessageEvent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            _caseCountWindowViewModel.SendCaseCountMessage();
            Close();
        }
    }
}
