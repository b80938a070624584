/*
 * Unlocks on the named player the awards a remote peer reports, without sending them on again.
 */
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Networking.Messaging.Messages;
namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_UnlockAwards : NetworkMessageHandler
    {
        private GameModule ParentModule;

        private NM_UnlockAwards Message = new NM_UnlockAwards();

        public MH_UnlockAwards(GameModule pg)
            : base((ushort)SystemMessageTypes.UnlockAwards)
        {
            ParentModule = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            // Read adds to the list without clearing it, so the last packet's awards are cleared first.
            Message.AwardsToUnlock.Clear();
            Message.Read(reader);
            Player player = ParentModule.Players.GetPlayer(Message.GamerID);
            if (player != null)
            {
                foreach (ushort awardID in Message.AwardsToUnlock)
                    player.UnlockAward(awardID, Message.IgnoreAnnouncement, true);
            }
        }
    }
}
