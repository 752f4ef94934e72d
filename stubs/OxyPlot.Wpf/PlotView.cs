// Stand-in for OxyPlot.Wpf's PlotView, which no NuGet feed serves. It shows a PlotModel as an image:
// on InvalidatePlot (from any thread) it draws the model at the control's size, on the UI thread,
// with OxyPlot.SkiaSharp's PngExporter. Only what TelmeRo's chart needs: no tracker, zoom or pan.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using OxyPlot.SkiaSharp;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : ContentControl, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged()));

        private readonly Image _image = new() { Stretch = System.Windows.Media.Stretch.Fill };
        private PlotModel _actualModel;
        private int _isDrawQueued;

        public PlotView()
        {
            Content = _image;
            SizeChanged += (sender, e) => Draw();
        }

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public PlotModel ActualModel => _actualModel;
        Model IView.ActualModel => _actualModel;
        public IController ActualController => null;
        public OxyRect ClientArea => new(0, 0, ActualWidth, ActualHeight);

        // Readings invalidate the chart many times a second: while a draw is queued, it draws them all
        public void InvalidatePlot(bool updateData = true)
        {
            if (Interlocked.Exchange(ref _isDrawQueued, 1) == 0)
            {
                Dispatcher.InvokeAsync(() =>
                {
                    Volatile.Write(ref _isDrawQueued, 0);
                    Draw();
                });
            }
        }

        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void SetClipboardText(string text)
        {
        }

        private void OnModelChanged()
        {
            _actualModel = Model;
            ((IPlotModel)_actualModel)?.AttachPlotView(this);
            Draw();
        }

        private void Draw()
        {
            if (_actualModel == null || ActualWidth < 1 || ActualHeight < 1)
            {
                return;
            }

            var stream = new MemoryStream();
            lock (_actualModel.SyncRoot)
            {
                new PngExporter { Width = (int)ActualWidth, Height = (int)ActualHeight }.Export(_actualModel, stream);
            }
            stream.Position = 0;
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            _image.Source = bitmap;
        }
    }
}
