/*
 * Turns pressure readings into case-volume estimates and keeps statistics over every estimate
 * since the last Reset. ComputeCaseVolume takes absolute pressure times DeltaVolume_m3, divides by
 * the differential pressure and subtracts the averaged apparatus volume from the calibration. It
 * appends the result and recomputes mean, median, sample standard deviation, minimum, maximum and
 * spread. It then invokes Handler and sends a CaseVolumeDataMessage. UndoLast removes the newest
 * estimate and refreshes the same outputs. SetCalibrationConfiguration must be called before
 * ComputeCaseVolume.
 */
using TelmeRo.Configuration;
using TelmeRo.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;


namespace TelmeRo.Models
{
    public class CaseVolumeModel : ObservableRecipient
    {
        /// <summary>
        /// ApparatusVolume_m3 is overwritten on every ComputeCaseVolume call, while DeltaVolume_m3
        /// is used as set.
        /// </summary>
        public double                 DeltaVolume_m3  { get; set; } = 3.9388744241938715e-06;
        public double                 ApparatusVolume_m3  { get; set; } = 2.6605247346284797e-06;
        public double                 CaseVolume_grH2O { get; set; }
        /// <summary>
        /// Reset replaces this with a new list, so anyone holding the old reference keeps the old
        /// data.
        /// </summary>
        public List<double>           CaseVolumeDataList { get; private set; }
        public double                 Mean_grH2O { get; set; }
        public double                 Median_grH2O { get; set; }
        public double                 StandardDeviation_grH2O { get; set; }
        public CaseVolumeSample       MinVolume_grH2O { get; set; }
        public CaseVolumeSample       MaxVolume_grH2O{ get; set; }
        public double                 ExtremeSpread_grH2O { get; set; }
        public bool                   IsEstimateReady { get; set; }

        public delegate void CaseVolumeUpdateHandler();
        public CaseVolumeUpdateHandler Handler;

        public CalibrationConfiguration CalibrationConfiguration { get; private set; }

        public CaseVolumeModel()
        {
            CaseVolumeDataList = new List<double>();
        }

        public void SetCalibrationConfiguration(CalibrationConfiguration calibrationConfiguration)
        {
            CalibrationConfiguration = calibrationConfiguration;
        }

        public void Reset()
        {
            CaseVolume_grH2O = 0;
            CaseVolumeDataList = new List<double>();
            Mean_grH2O = 0;
            Median_grH2O = 0;
            StandardDeviation_grH2O = 0;
            ExtremeSpread_grH2O = 0;
            // Samples at index 0 with volume 0 stand for no data.
            MinVolume_grH2O = new CaseVolumeSample(0, 0);
            MaxVolume_grH2O = new CaseVolumeSample(0, 0);

            IsEstimateReady = false;

            Handler?.Invoke();
        }

        public void ComputeCaseVolume(
            double absolutePressure_Pa, 
            double differentialPressure_Pa)
        {
            // Averages the two configured apparatus volumes before converting to cubic metres. For
            // example, 10 and 12 grH2O give 11 grH2O.
            ApparatusVolume_m3 = Constants.grH2O_2_m3 * 
                (CalibrationConfiguration.ApparatusVolume1_grH2O + CalibrationConfiguration.ApparatusVolume2_grH2O) / 2.0;

            // Pressures below 1 Pa, including zero and negative values, are clamped to 1 Pa.
            if (differentialPressure_Pa < 1.0)
            {
                differentialPressure_Pa = 1.0; // Prevent divide by zero
            }

            // Compute case volume in cubic meters
            double caseVolume_m3 = ((absolutePressure_Pa * DeltaVolume_m3) / differentialPressure_Pa) - ApparatusVolume_m3;

            // Convert case volume to grH20 (grains of water per cubic meter)
            CaseVolume_grH2O = caseVolume_m3 * Constants.m3_2_grH2O;

            CaseVolumeDataList.Add(CaseVolume_grH2O);

            ComputeStatistics(CaseVolumeDataList);

            Handler?.Invoke();

            Messenger.Send(new CaseVolumeDataMessage(new CaseVolumeData(CaseVolumeDataList, Mean_grH2O)));

            // This is set only after Handler and the message, so listeners called above still see
            // its previous value.
            IsEstimateReady = true;
        }

        public void ComputeStatistics(List<double> caseVolumeData)
        {
            Mean_grH2O = 0.0;
            Median_grH2O = 0.0;
            StandardDeviation_grH2O = 0.0;
            MinVolume_grH2O = new CaseVolumeSample(0, 0);
            MaxVolume_grH2O = new CaseVolumeSample(0, 0);
            ExtremeSpread_grH2O = 0.0;

            // The ?. operator makes a null list count as empty, which leaves every statistic at
            // zero.
            if (caseVolumeData?.Count > 0)
            {
                Median_grH2O = ComputeMedian(caseVolumeData);

                // compute mean, min, and max
                MinVolume_grH2O = new CaseVolumeSample(0, double.PositiveInfinity);
                // The infinite starting values make the first element both min and max. Strict
                // comparisons keep the earliest index on ties.
                MaxVolume_grH2O = new CaseVolumeSample(0, double.NegativeInfinity);
                for (int i = 0; i < caseVolumeData.Count; i++)
                {
                    var value = caseVolumeData[i];
                    Mean_grH2O += value;
                    MinVolume_grH2O = value < MinVolume_grH2O.volume_grH2O ?
                        new CaseVolumeSample(i, value) : MinVolume_grH2O;
                    MaxVolume_grH2O = value > MaxVolume_grH2O.volume_grH2O ?
                        new CaseVolumeSample(i, value) : MaxVolume_grH2O;
                }
                Mean_grH2O /= caseVolumeData.Count;
                // For values 5, 7, 6: mean 6, min at index 0 (5), max at index 1 (7), spread 2,
                // median 6.
                ExtremeSpread_grH2O = MaxVolume_grH2O.volume_grH2O - MinVolume_grH2O.volume_grH2O;

                // compute standard deviation
                if (caseVolumeData.Count > 1)
                {
                    double sum = 0.0;
                    foreach (var value in caseVolumeData)
                    {
                        sum += Math.Pow(value - Mean_grH2O, 2);
                    }
                    // Divides by n-1 (sample deviation). For 5, 7, 6 the squared deviations sum to
                    // 2, giving sqrt(2/2)=1.
                    StandardDeviation_grH2O = Math.Sqrt(sum / (caseVolumeData.Count - 1));
                }
            }
            
        }

        private double ComputeMedian(List<double> dataList)
        {
            if (dataList == null || dataList.Count == 0)
            {
                return 0.0;
            }

            // Sort a copy to avoid modifying the original list
            List<double> sortedList = new List<double>(dataList);
            sortedList.Sort();

            int count = sortedList.Count;
            // For sorted values 1, 2, 4, 8, middle is 2 and the median is (2+4)/2=3. With three
            // values the median is the element at index 1.
            int middle = count / 2;

            if (count % 2 == 0)
            {
                // Even number of elements
                return (sortedList[middle - 1] + sortedList[middle]) / 2.0;
            }

            // Odd number of elements
            return sortedList[middle];
        }

        public void UndoLast()
        {
            if (CaseVolumeDataList.Count > 0)
            {
                if (CaseVolumeDataList.Count > 1)
                {
                    // The current estimate falls back to the one before the removed entry, or to 0
                    // when the list becomes empty.
                    CaseVolume_grH2O = CaseVolumeDataList[CaseVolumeDataList.Count - 2];
                }
                else
                {
                    CaseVolume_grH2O = 0.0;
                }
                
                CaseVolumeDataList.RemoveAt(CaseVolumeDataList.Count - 1);
                ComputeStatistics(CaseVolumeDataList);

                IsEstimateReady = CaseVolumeDataList.Count > 0;
                Handler?.Invoke();
            }
            else
            {
                // With nothing to undo, the statistics are recomputed to zeros and Handler is not
                // invoked, but the message is still sent.
                CaseVolume_grH2O = 0.0;
                ComputeStatistics(CaseVolumeDataList);
                IsEstimateReady = false;
            }

            Messenger.Send(new CaseVolumeDataMessage(new CaseVolumeData(CaseVolumeDataList, Mean_grH2O)));
        }
    }
}
