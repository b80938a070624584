/*
 * Keeps a list of bindings, each pairing a button with optional pressed and released callbacks,
 * and on each HandleInput call fires the callbacks whose button changed state in the given input.
 */
using System.Collections.Generic;

namespace PrireBex.Game
{
    public class ButtonBindingCollection
    {
        public void CreateBinding(ButtonType t, ButtonResponseDelegate pressed, ButtonResponseDelegate released)
        {
            ButtonBinding nb = new ButtonBinding();
            nb.Button = t;
            nb.OnButtonPressed = pressed;
            nb.OnButtonReleased = released;

            Bindings.Add(nb);
        }

        /// <summary>
        /// Bindings fire in creation order; a null callback skips only that edge, and a button
        /// bound twice fires both bindings.
        /// </summary>
        public void HandleInput(PlayerInput input)
        {
            foreach (ButtonBinding b in Bindings)
            {
                if (b.OnButtonPressed != null && input.IsButtonNewlyPressed(b.Button))
                    b.OnButtonPressed();

                if(b.OnButtonReleased != null && input.IsButtonNewlyReleased(b.Button))
                    b.OnButtonReleased();
            }
        }

        List<ButtonBinding> Bindings = new List<ButtonBinding>();
    }
}
