/*
 * Handles incoming entity-creation packets. The handler registers under the CreateEntity message
 * type, decodes each packet into one reused NM_CreateEntity and passes the decoded fields to the
 * entity request manager.
 */
namespace PrireBex.Networking.Messaging.MessageHandlers
{
    using PrireBex;
    using PrireBex.Game;
    using PrireBex.Networking.Messaging;
    using PrireBex.Networking.Messaging.Messages;
    using Microsoft.Xna.Framework.Net;

    public class MH_CreateEntity : NetworkMessageHandler
    {
        private GameModule ParentGame;
        /// <summary>
        /// One instance serves every packet, so it only ever holds the fields of the message being
        /// handled.
        /// </summary>
        private NM_CreateEntity CreateEntityMessage;

        public MH_CreateEntity(GameModule pg) : base((ushort)SystemMessageTypes.CreateEntity)
        {
            this.ParentGame = pg;
            this.CreateEntityMessage = new NM_CreateEntity();
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            this.CreateEntityMessage.Read(reader);
            // The fields are passed through unchecked; RequestEntityCreation decides what to do
            // with them.
            this.ParentGame.NetworkManager.EntityRequestManager.RequestEntityCreation(this.CreateEntityMessage.GamerID, this.CreateEntityMessage.ShadowID, this.CreateEntityMessage.EntityType, this.CreateEntityMessage.Implement, this.CreateEntityMessage.EditorGUID);
        }
    }
}
