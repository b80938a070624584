/*
 * Applies a received score-change packet to the player with the matching gamer ID and ignores IDs
 * with no player. Kill changes are applied one kill at a time, while score and money deltas are
 * applied in one call each as unsigned magnitudes.
 */
using System;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Networking.Messaging.Messages;
namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_PlayerScoreChange : NetworkMessageHandler
    {
        private GameModule ParentModule;

        /// <summary>
        /// A single instance is reused for every packet, and Read overwrites its fields each time.
        /// </summary>
        private NM_PlayerScoreChange Message = new NM_PlayerScoreChange();

        public MH_PlayerScoreChange(GameModule pg)
            : base((ushort)SystemMessageTypes.PlayerScoreChange)
        {
            ParentModule = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            Message.Read(reader);
            Player player = ParentModule.Players.GetPlayer(Message.GamerID);
            if(player != null)
            {
                if(Message.KillsChange < 0)
                {
                    // Steps the signed counter to zero one kill at a time: a change of -3 calls
                    // ConsumeKill three times and leaves KillsChange at 0.
                    while(Message.KillsChange < 0)
                    {
                        player.ConsumeKill(true);
                        Message.KillsChange++;
                    }
                }
                else if(Message.KillsChange > 0)
                {
                    while(Message.KillsChange > 0)
                    {
                        player.GiveKill(true);
                        Message.KillsChange--;
                    }
                }
                // The sign chooses Consume or Give, and the magnitude is cast to ushort; a delta
                // of -40 becomes ConsumeScore(40), and a zero delta does nothing.
                if (Message.ScoreChange < 0) player.ConsumeScore((ushort)Math.Abs(Message.ScoreChange), true);
                else if (Message.ScoreChange > 0) player.GiveScore((ushort)Message.ScoreChange, true);
                if (Message.MoneyChange < 0) player.ConsumeMoney((ushort)Math.Abs(Message.MoneyChange), true);
                else if (Message.MoneyChange > 0) player.GiveMoney((ushort)Message.MoneyChange, true);

            }
        }
    }
}
