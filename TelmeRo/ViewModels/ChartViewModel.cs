/*
 * Builds two OxyPlot charts and keeps them current from messenger traffic. The case-volume chart
 * is a scatter plot in which every block of _sampleSize volumes becomes its own coloured series,
 * plotted at positions 1 to _sampleSize, so the groups overlay each other. Its Y axis is rescaled
 * from state kept across messages. The pressure chart is a fixed-width rolling line plot for two
 * sensors and one estimate. The constructor builds both plots before registering for case-volume,
 * sample-size and pressure messages.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Collections.Generic;
using TelmeRo.Models;
using TelmeRo.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using CommunityToolkit.Mvvm.Messaging;

using Application = System.Windows.Application;

namespace TelmeRo.ViewModels
{
    public class ChartViewModel : ObservableRecipient
    {
        /// <summary>
        /// Pads the X axis by half a unit at each end; with a sample size of 10 the axis runs from
        /// 0.5 to 10.5, so the first and last points sit clear of the edges.
        /// </summary>
        private const double X_AXIS_LIMITS_OFFSET = 0.5;
        // Case Volume
        public SensorDataViewModel SensorDataViewModel { get; set; }
        public CaseVolumeModel CaseVolumeModel { get; set; }
        public PlotModel CaseVolumePlotModel { get; set; }
        private List<ScatterSeries> _caseVolumeSeriesList;
        private ScatterSeries _caseVolumeSeries;
        private LinearAxis _caseVolumeAxisX;
        private LinearAxis _caseVolumeAxisY;
        /// <summary>
        /// Number of points per scatter series; it starts at the default and is replaced by each
        /// SampleSizeMessage.
        /// </summary>
        private int _sampleSize = Constants.DEFAULT_SAMPLE_SIZE;
        
        /// <summary>
        /// Colours are used in order and cycle, so series index 10 reuses the first colour.
        /// </summary>
        private static readonly OxyColor[] CaseVolumeSeriesPalette =
        {
            OxyColor.FromRgb(0, 122, 255),     // #007AFF
            OxyColor.FromRgb(255, 95, 31),     // #FF5F1F
            OxyColor.FromRgb(0, 200, 83),      // #00C853
            OxyColor.FromRgb(255, 193, 7),     // #FFC107
            OxyColor.FromRgb(233, 30, 99),     // #E91E63
            OxyColor.FromRgb(0, 188, 212),     // #00BCD4
            OxyColor.FromRgb(156, 39, 176),    // #9C27B0
            OxyColor.FromRgb(76, 175, 80),     // #4CAF50
            OxyColor.FromRgb(255, 61, 0),      // #FF3D00
            OxyColor.FromRgb(121, 85, 72)      // #795548
        };
        
        // Pressure
        public PlotModel PressureDataPlotModel { get; set; }
        
        private LineSeries _dpSensor1Series;
        private LineSeries _dpSensor2Series;
        private LineSeries _dpEstimateSeries;
        
        /// <summary>
        /// Until the first non-empty data arrives the Y axis keeps its fixed 20 to 80 range; after
        /// that the limits live in _yAxisMin and _yAxisMax.
        /// </summary>
        private bool _isInitialScaleSet = false;
        private double _yAxisMin;
        private double _yAxisMax;
        private double _initialCaseVolume;

        /// <summary>
        /// Plots are created before any registration so that incoming messages always find the axes
        /// and series in place.
        /// </summary>
        public ChartViewModel()
        {
            InitializeCaseVolumePlot();
            InitializePressurePlot();
            ActivateCaseVolumeDataEvent();
            ActivateSampleSizeDataEvent();
            ActivatePressureDataEventModel();
        }
        
        public void InitializeCaseVolumePlot()
        {
            // Retrieve the CaseVolumeModel from the resources
            CaseVolumeModel = (CaseVolumeModel)Application.Current.Resources[nameof(CaseVolumeModel)];
        
            CaseVolumePlotModel = new PlotModel();

            _caseVolumeAxisX = new LinearAxis
            {
                Position = AxisPosition.Bottom, // Add position of the X axis
                Minimum = X_AXIS_LIMITS_OFFSET,
                Maximum = _sampleSize + X_AXIS_LIMITS_OFFSET,
                MajorGridlineStyle = LineStyle.Solid
            };
        
            _caseVolumeAxisY = new LinearAxis
            {
                Position = AxisPosition.Left, // Add position of the Y axis
                Minimum = 20,
                Maximum = 80,
                MajorGridlineStyle = LineStyle.Solid
            };
        
            CaseVolumePlotModel.PlotType = PlotType.XY;
            CaseVolumePlotModel.Background = OxyColor.FromRgb(255, 255, 255);
            CaseVolumePlotModel.Axes.Add(_caseVolumeAxisX);
            CaseVolumePlotModel.Axes.Add(_caseVolumeAxisY);
        
            // The first series always takes palette colour 0; series added later take the colour
            // at their list index.
            OxyColor fillColor = this.GetCaseVolumeSeriesColor(0); 
            OxyColor strokeColor = OxyColor.FromRgb(0, 0, 0);
            _caseVolumeSeries = new ScatterSeries
            {
                MarkerType = MarkerType.Circle,
                MarkerSize = 3,
                MarkerFill = fillColor,
                MarkerStroke = strokeColor
            };
            
            _caseVolumeSeriesList = new List<ScatterSeries>();
            _caseVolumeSeriesList.Add(_caseVolumeSeries);

            CaseVolumePlotModel.Series.Add(_caseVolumeSeriesList[0]);
        }
        
        public void ActivateCaseVolumeDataEvent()
        {
            Messenger.Register<ChartViewModel, CaseVolumeDataMessage>(
                this, (rec,mes) => rec.ReceiveCaseVolumeData(mes));
        }

        public void ReceiveCaseVolumeData(CaseVolumeDataMessage message)
        {
            UpdateCaseVolumeChartData(message.Value);
        }
        
        public void ActivateSampleSizeDataEvent()
        {
            Messenger.Register<ChartViewModel, SampleSizeMessage>(
                this, (rec, mes) => rec.ReceiveSampleSize(mes));
        }
        public void ReceiveSampleSize(SampleSizeMessage message)
        {
            _sampleSize = message.Value.SampleSize;
            // Only the axis range changes here; the points are regrouped under the new size on the
            // next case-volume message.
            _caseVolumeAxisX.Maximum = _sampleSize + X_AXIS_LIMITS_OFFSET;
            CaseVolumePlotModel.InvalidatePlot(true);
        }

        public void UpdateCaseVolumeChartData(CaseVolumeData caseVolumeData)
        {
            try
            {
                // An empty list leaves the chart and the scaling state untouched.
                if (caseVolumeData.CaseVolumeList_grH2O.Count == 0)
                {
                    return;
                }
                
                if (!_isInitialScaleSet) 
                {
                    // The first volume centres a 6-unit window: 50.0 gives an axis from 47.0 to
                    // 53.0.
                    _initialCaseVolume = caseVolumeData.CaseVolumeList_grH2O[0];
                    _yAxisMin = _initialCaseVolume - 3;
                    _yAxisMax = _initialCaseVolume + 3;
                    _isInitialScaleSet = true;

                }
                else 
                {
                    double maxVolume = 0;
                    double minVolume = 10000;
                    
                    foreach (double item in caseVolumeData.CaseVolumeList_grH2O)
                    {
                        if (item > maxVolume) { maxVolume = item; }
                        if (item < minVolume) { minVolume = item; }
                    }

                    // The upper limit moves to max+1 whenever the largest volume is above it or at
                    // least 1 below it, so it both grows and shrinks; with a limit of 53 and a
                    // largest volume of 51.2 it becomes 52.2, and it stays put only while max ≤
                    // limit ≤ max+1. The lower limit follows the same rule mirrored.
                    if (maxVolume > this._yAxisMax)
                    {
                        this._yAxisMax = maxVolume + 1;
                    }
                    else if ((maxVolume + 1) < this._yAxisMax)
                    {
                        this._yAxisMax = maxVolume + 1;
                    }

                    if (minVolume < this._yAxisMin)
                    {
                        this._yAxisMin = minVolume - 1;
                    }
                    else if ((minVolume - 1) > this._yAxisMin)
                    {
                        this._yAxisMin = minVolume - 1;
                    }
                }
                
                _caseVolumeAxisY.Minimum = _yAxisMin;
                _caseVolumeAxisY.Maximum = _yAxisMax;

                // One series per started block of _sampleSize volumes: 23 volumes with a size of
                // 10 need 3 series.
                int numberOfSeries = (int)Math.Ceiling(caseVolumeData.CaseVolumeList_grH2O.Count / (double)_sampleSize);

                // Series are only ever added; when fewer are needed, the extra ones are simply
                // emptied by the clear below.
                if (_caseVolumeSeriesList.Count < numberOfSeries)
                {
                    while (_caseVolumeSeriesList.Count < numberOfSeries)
                    {
                        OxyColor fillColor = this.GetCaseVolumeSeriesColor(_caseVolumeSeriesList.Count);
                        OxyColor strokeColor = OxyColor.FromRgb(0, 0, 0);
                        ScatterSeries newSeries = new ScatterSeries
                        {
                            MarkerType = MarkerType.Circle,
                            MarkerSize = 3,
                            MarkerFill = fillColor,
                            MarkerStroke = strokeColor
                        };
                        _caseVolumeSeriesList.Add(newSeries);
                        CaseVolumePlotModel.Series.Add(newSeries);
                    }
                }

                // Every message redraws all series from scratch out of the full list it carries.
                foreach (var series in _caseVolumeSeriesList)
                {
                    series.Points.Clear();
                }

                for (int i = 0; i < numberOfSeries; i++)
                {
                    int startIndex = i * _sampleSize;
                    // The last block takes whatever remains: for i = 2 of 23 volumes, startIndex
                    // is 20 and seriesCount is min(10, 3) = 3.
                    int seriesCount = Math.Min(_sampleSize, caseVolumeData.CaseVolumeList_grH2O.Count - startIndex);

                    for (int k = 0; k < seriesCount; k++)
                    {
                        int dataIndex = startIndex + k;
                        // X is the position inside the block, not the overall index, so the third
                        // volume of every block sits at x = 3.
                        _caseVolumeSeriesList[i].Points.Add(new ScatterPoint(k + 1, caseVolumeData.CaseVolumeList_grH2O[dataIndex]));
                    }
                }

                this.CaseVolumePlotModel.InvalidatePlot(true);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        private OxyColor GetCaseVolumeSeriesColor(int seriesIndex)
        {
            return CaseVolumeSeriesPalette[seriesIndex % CaseVolumeSeriesPalette.Length];
        }

        /// <summary>
        /// The pressure series are built with PRESSURE_CHART_DATA_COUNT zero points at x = 0 to
        /// N-1; later updates change only Y values, so the window width and X values stay fixed.
        /// </summary>
        public void InitializePressurePlot()
        {
            // Retrieve the SensorDataViewModel from the resources
            SensorDataViewModel = (SensorDataViewModel)Application.Current.Resources[nameof(SensorDataViewModel)];
        
            PressureDataPlotModel = new PlotModel();
            PressureDataPlotModel.PlotType = PlotType.XY;
            PressureDataPlotModel.Background = OxyColor.FromRgb(255, 255, 255);
        
            // Initialize the three separate data series with different colors
            _dpSensor1Series = new LineSeries
            {
                MarkerType = MarkerType.Circle,
                Color = OxyColor.FromRgb(200, 100, 100)
            };

            _dpSensor2Series = new LineSeries
            {
                MarkerType = MarkerType.Circle,
                Color = OxyColor.FromRgb(100, 200, 100)
            };

            _dpEstimateSeries = new LineSeries
            {
                MarkerType = MarkerType.Circle,
                Color = OxyColor.FromRgb(0, 150, 200)
            };

            // Set up initial plot area with zero value
            for (int i = 0; i < Constants.PRESSURE_CHART_DATA_COUNT; i++)
            {
                _dpSensor1Series.Points.Add(new DataPoint(i, 0));
                _dpSensor2Series.Points.Add(new DataPoint(i, 0));
                _dpEstimateSeries.Points.Add(new DataPoint(i, 0));
            }

            // Add the data series to the plot model
            PressureDataPlotModel.Series.Add(_dpSensor1Series);
            PressureDataPlotModel.Series.Add(_dpSensor2Series);
            PressureDataPlotModel.Series.Add(_dpEstimateSeries);
        }

        public void ActivatePressureDataEventModel()
        {
            this.Messenger.Register<ChartViewModel, PressureDataMessage>(
                this, (rec, mes) => rec.ReceivePressureData(mes));
        }

        public void ReceivePressureData(PressureDataMessage message)
        {
            this.UpdatePressureChartData(message.Value);
        }

        /// <summary>
        /// Each message shifts one group of series left by one point and writes the newest value at
        /// the end; with Y values [a,b,c,d,e] a new value v gives [b,c,d,e,v]. Sensor port 1 shifts
        /// both sensor 1 and the estimate series, and any other port shifts sensor 2.
        /// </summary>
        public void UpdatePressureChartData(PressureData pressureData)
        {
            try
            {
                // The length is read from the estimate series alone, which relies on all three
                // series having been built with the same count.
                int numPoints = _dpEstimateSeries.Points.Count;
                for (int i = 0; i < numPoints - 1; i++)
                {
                    if (pressureData.Port == Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1) 
                    {
                        _dpSensor1Series.Points[i] = new DataPoint(_dpSensor1Series.Points[i].X, _dpSensor1Series.Points[i + 1].Y);
                        _dpEstimateSeries.Points[i] = new DataPoint(_dpEstimateSeries.Points[i].X, _dpEstimateSeries.Points[i + 1].Y);
                    }
                    else
                    {
                        _dpSensor2Series.Points[i] = new DataPoint(_dpSensor2Series.Points[i].X, _dpSensor2Series.Points[i + 1].Y);
                    }
                    
                }

                if (pressureData.Port == Constants.DIFFERENTIAL_PRESSURE_SENSOR_PORT_1)
                {
                    // A port-1 message carries both its own sensor's reading and the combined
                    // estimate, so both series take a new last point.
                    _dpSensor1Series.Points[numPoints - 1] = new DataPoint(_dpSensor1Series.Points[numPoints-1].X, pressureData.PressureSensorEstimate_kPa);
                    _dpEstimateSeries.Points[numPoints - 1] = new DataPoint(_dpEstimateSeries.Points[numPoints-1].X, pressureData.PressureEstimate_kPa);
                }
                else
                {
                    _dpSensor2Series.Points[numPoints - 1] = new DataPoint(_dpSensor2Series.Points[numPoints-1].X, pressureData.PressureSensorEstimate_kPa);
                }

                this.PressureDataPlotModel.InvalidatePlot(true);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
