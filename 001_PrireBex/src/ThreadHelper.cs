/*
 * Maps any index to an affinity value of 1, 3, 4 or 5. Values above 3 are reduced by 3 until they
 * are at most 3, so both 4 and 7 give 3; 0 and negative values give 1.
 */
namespace PrireBex
{
    public static class ThreadHelper
    {
        #region Processor Affinity

        public static int GetLinearProcessorAffinity (int linear)
        {
            while (linear > 3)
                linear -= 3;

            switch (linear)
            {
                case 0:
                    return 1;
                case 1:
                    return 3;
                case 2:
                    return 4;
                case 3:
                    return 5;
                default:
                    return 1;
            }
        }

        #endregion
    }
}
