/*
 * Binds one button to the delegates run when it is pressed and when it is released.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Game {
	public class ButtonBinding {
		public ButtonType Button;
		public ButtonResponseDelegate OnButtonPressed;
		public ButtonResponseDelegate OnButtonReleased;
	}
}
