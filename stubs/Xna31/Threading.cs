/*
 * Stands in for the Xbox 360 only Thread.SetProcessorAffinity of the XNA .NET Compact Framework,
 * which pinned a thread to one of the console's hardware threads. The OS schedules threads here,
 * so it does nothing.
 */
namespace System.Threading
{
    public static class Xna31ThreadExtensions
    {
        extension(Thread thread)
        {
            public void SetProcessorAffinity(params int[] hardwareThreads)
            {
            }
        }
    }
}
