/*
 * Static delegate hook for posted text; it stays null until a handler is assigned.
 */
using System;

namespace PrireBex.Diagnostics.Console
{
    static class ConsoleFramework
    {
        public delegate void OnTextPostedDelegate(string text);

        public static OnTextPostedDelegate OnTextPosted;
    }
}
