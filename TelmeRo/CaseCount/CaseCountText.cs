/*
 * Holds an operator-entered case count as bindable text, accepting only whole numbers from 1 to
 * 1000 and keeping the parsed number in CaseCount. It can also register with the messenger so that
 * status messages are routed to ReceiveStatusMessage.
 */
using TelmeRo.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.ComponentModel;

namespace TelmeRo.CaseCount
{
    public class CaseCountText : ObservableRecipient, INotifyPropertyChanged
    {
        private const int NCAL = 2;
        public int CaseCount { get; set; }

        private string _caseCountNumberString = "50";
        public CaseCountText()
        {
            UpdateDisplayAndFileData();
        }

        public void Reset()
        {
            UpdateDisplayAndFileData();
        }

        public void UpdateDisplayAndFileData()
        {
        }

        public string CaseCountNumberText
        {
            get => _caseCountNumberString;
            set
            {
                int tcount = 0;

                // Example: "25" sets CaseCount to 25 and keeps the text; "0", "1001" or "abc"
                // blank the text and leave CaseCount at its previous value.
                if (int.TryParse(value, out tcount) && (tcount > 0 && tcount <= 1000))
                {
                    this.CaseCount = tcount;
                    _caseCountNumberString = value;
                    OnPropertyChanged(nameof(CaseCountNumberText));
                }
                else
                {
                    _caseCountNumberString = "";
                    OnPropertyChanged(nameof(CaseCountNumberText));
                }
            }
        }

        public void ActivateStatusMessageEvent()
        {
            // The handler gets the recipient as its first argument, so the lambda does not capture
            // this.
            Messenger.Register<CaseCountText, StatusMessages>(this, (rec, mes) =>
            {
                rec.ReceiveStatusMessage(mes);
            });
        }

        public void ReceiveStatusMessage(StatusMessages message)
        {

        }
    }
}
