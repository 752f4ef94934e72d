namespace TelmeRo.Services
{

    /// <summary>
    /// Identifies functions that facilitate modal interactions with the operator
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Fires the calibration operations window
        /// </summary>
        void ShowCalibrationWindow();

        /// <summary>
        /// Fires the case count request dialog
        /// </summary>
        void ShowCaseCountWindow();
    }
}
