/*
 * Sends console output to the ConsoleFramework.OnTextPosted hook when one is attached, and to the
 * standard System.Console otherwise. Every overload checks the hook on each call, so attaching or
 * detaching it takes effect at once, and the hook always receives fully formatted text with any
 * line ending already added.
 */
using System;
using PrireBex.Diagnostics.Console;

namespace PrireBex
{
    public static class Console
    {
        public static void Write(object content)
        {
            // With the hook attached, a null content throws NullReferenceException from ToString,
            // while the fallback writes nothing for null.
            if (ConsoleFramework.OnTextPosted != null)
                ConsoleFramework.OnTextPosted(content.ToString());
            else System.Console.Write(content);
        }

        public static void WriteLine()
        {
            if (ConsoleFramework.OnTextPosted != null)
                ConsoleFramework.OnTextPosted(string.Format(" {0}", Environment.NewLine));
            else System.Console.WriteLine();
        }

        public static void WriteLine(object content)
        {
            if (ConsoleFramework.OnTextPosted != null)
                ConsoleFramework.OnTextPosted(string.Format("{0}{1}", content, Environment.NewLine));
            else System.Console.WriteLine(content);
        }

        public static void WriteLine(string format, params object[] vars)
        {
            if (ConsoleFramework.OnTextPosted != null)
                ConsoleFramework.OnTextPosted(string.Format(format, vars) + Environment.NewLine);
            else System.Console.WriteLine(format, vars);
        }
    }
}
