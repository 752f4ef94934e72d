/*
 * Holds the case-count text for its window and, on request, broadcasts the chosen count as a
 * SampleSizeMessage through the recipient's messenger. CaseVolumeDataText and ChartViewModel pick
 * that message up as their sample size.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TelmeRo.Models;
using TelmeRo.CaseCount;
using TelmeRo.Messages;

namespace TelmeRo.ViewModels
{
    public class CaseCountWindowViewModel : ObservableRecipient
    {
        private const int NUM_REPS = 3;
        private const int NUM_CASES = 2;

        public CaseCountText CaseCountText { get; set; }

        public CaseCountWindowViewModel()
        {           
            CaseCountText = new CaseCountText();
        }

        public void SendCaseCountMessage()
        {
            // Sends whatever CaseCount holds at the moment of the call; a recipient that registers
            // later does not receive it.
            Messenger.Send(new SampleSizeMessage(new SampleSizeData() { SampleSize = CaseCountText.CaseCount }));
        }
        public void ActivateStatusMessageEvent()
        {
            // Exceptions from the registration are discarded.
            try
            {
                CaseCountText.ActivateStatusMessageEvent();
            }
            catch (Exception)
            {
            }
        }
    }
}
