/*
 * Tests the case count dialog: CaseCountText accepts 1 to 1000, blanks any other input and keeps
 * the last good count, and the view model sends that count as a SampleSizeMessage, or 50 before
 * any count is entered.
 */
using TelmeRo.CaseCount;
using TelmeRo.Messages;
using TelmeRo.ViewModels;
using Xunit;

namespace TelmeRo.Tests
{
    // Job 5: the case count dialog
    public class CaseCountTests
    {
        [Fact]
        public void CaseCountTextTakesOneToAThousandAndBlanksAnythingElse()
        {
            var caseCountText = new CaseCountText();

            caseCountText.CaseCountNumberText = "1000";
            Assert.Equal("1000", caseCountText.CaseCountNumberText);
            Assert.Equal(1000, caseCountText.CaseCount);

            // "0" and "1001" are just outside the range and "ten" is not a number; each one blanks
            // the text while the count stays at 1000.
            foreach (var rejected in new[] { "0", "1001", "ten" })
            {
                caseCountText.CaseCountNumberText = rejected;
                Assert.Equal("", caseCountText.CaseCountNumberText);
                Assert.Equal(1000, caseCountText.CaseCount);
            }
        }

        [Fact]
        public void SendCaseCountMessageSendsTheCountOrFiftyWhenNoneWasTaken()
        {
            var viewModel = new CaseCountWindowViewModel();
            using var sent = new Received<SampleSizeMessage>();

            viewModel.SendCaseCountMessage();
            viewModel.CaseCountText.CaseCountNumberText = "12";
            viewModel.SendCaseCountMessage();

            // The first send happened before any text was entered, so it carries 50.
            Assert.Equal(new[] { 50, 12 }, sent.Messages.Select(message => message.Value.SampleSize));
        }
    }
}
