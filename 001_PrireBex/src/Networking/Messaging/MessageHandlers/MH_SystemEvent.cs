/*
 * Handles one incoming network message by reading a single unsigned 16-bit event code from the
 * packet and passing it to the game module given at construction.
 */
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
	public class MH_SystemEvent : NetworkMessageHandler
	{
		#region Construction

		private PrireBex.Game.GameModule ParentGame;
		
		public MH_SystemEvent(PrireBex.Game.GameModule pg)
			: base((ushort)SystemMessageTypes.SystemEvent)
		{
			ParentGame = pg;
		}

		#endregion
		
		#region Public Methods

		public override void HandleIncomingMessage(PacketReader reader)
		{
			ushort eventType = reader.ReadUInt16();
			ParentGame.HandleSystemEvent(eventType);
		}

		#endregion
	}
}
