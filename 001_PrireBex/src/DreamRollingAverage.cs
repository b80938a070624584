/*
 * Averages the most recent values in a fixed-size ring buffer, keeping a running sum that
 * subtracts the overwritten slot and adds the new value. Until the buffer fills, only the values
 * added so far count toward the average.
 */
using Microsoft.Xna.Framework;

namespace PrireBex
{
    public class DreamRollingAverage
    {
        private float[] SampleValues;
        private float SampleSum;
        private int FilledSamples;

        private int CurrentPosition;

        public DreamRollingAverage(int samplePoolSize)
        {
            SampleValues = new float[samplePoolSize];
        }

        public void AddValue(float newValue)
        {
            SampleSum -= SampleValues[CurrentPosition];
            SampleSum += newValue;
            SampleValues[CurrentPosition] = newValue;

            CurrentPosition++;

            if (CurrentPosition > FilledSamples)
                FilledSamples = CurrentPosition;

            if (CurrentPosition >= SampleValues.Length)
            {
                CurrentPosition = 0;

                // On each wrap the sum is rebuilt from the stored values, which discards float
                // drift from the incremental updates. Example with size 3: adding 2, 4 and 6 wraps
                // and sums to 12, an average of 4; adding 8 then overwrites the 2, giving 18 / 3 =
                // 6.
                SampleSum = 0;
                foreach (float f in SampleValues)
                    SampleSum += f;
            }
        }

        public float AverageValue
        {
            get
            {
                if (FilledSamples == 0)
                    return 0;

                return SampleSum / FilledSamples;
            }
        }
    }
}
