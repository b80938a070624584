/*
 * Helpers for the four face buttons: a one-character string per button for drawing with the button
 * font, and a random pick among them.
 */
using System;
using PrireBex;
using PrireBex.Game;

namespace RabidGophers
{
    static class Button
    {
        public static String GetButtonString(ButtonType type)
        {
            switch (type)
            {
                case (ButtonType.A): return "'";
                case (ButtonType.B): return ")";
                case (ButtonType.X): return "&";
                case (ButtonType.Y): return "(";
                default: return "_";
            }
        }

        public static ButtonType GetRandomType()
        {
            float f = DreamRandom.Float();

            // DreamRandom.Float bands: below 0.25 gives A, below 0.5 B, below 0.75 X, anything
            // else Y.
            if (f < 0.25f) return ButtonType.A;
            else if (f < 0.5f) return ButtonType.B;
            else if (f < 0.75f) return ButtonType.X;
            else return ButtonType.Y;
        }
    }
}
