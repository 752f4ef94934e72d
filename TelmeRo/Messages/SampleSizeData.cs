/*
 * Holds a sample size in which any value of zero or less is replaced by
 * Constants.DEFAULT_SAMPLE_SIZE; the backing field is 0 until first set.
 */
namespace TelmeRo.Messages
{
    public class SampleSizeData
    {
        private int _sampleSize;

        public int SampleSize
        {
            get { return _sampleSize; }
            set { _sampleSize = value > 0 ? value : Constants.DEFAULT_SAMPLE_SIZE; }
        }
    }
}
