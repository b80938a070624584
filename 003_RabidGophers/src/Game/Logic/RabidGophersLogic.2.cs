using Microsoft.Xna.Framework;

using PrireBex.Game.Logic;
using PrireBex.Game;

namespace RabidGophers.Game.Logic
{
	abstract class RabidGophersLogic : GameLogic
	{
		public new bool IsActive { get; protected set; }
		public new bool IsPaused { get; protected set; }
		public new RabidGophersModule ParentModule { get { return (RabidGophersModule)base.ParentModule; } protected set { base.ParentModule = value; } }

		public RabidGophersLogic(RabidGophersModule module) : base(module)
		{
		}

		public override void ShowPauseMenu()
		{
			base.ShowPauseMenu();
			ParentModule.PlayerInputController.Detach(GameModule.MasterPlayerInput);
		}

		public override void HidePauseMenu()
		{
			base.HidePauseMenu();
			ParentModule.PlayerInputController.Attach(GameModule.MasterPlayerInput);
		}
	}
}
