/*
 * Routes network traffic for one session. An incoming packet is read as a 16-bit message type
 * followed by a body, and the body is passed to the handler registered for that type. Outgoing
 * messages use the same layout and go to the host, to one gamer or to everyone, and in a local
 * session these normal messages are not sent at all. Two further buffers are used as cycles. A
 * shadow message is opened by BeginShadowMessage and closed by SendShadowMessage. A sync packet
 * takes BeginSyncPacket, any number of WriteSyncMessage calls, then SendSyncPacket. A flag on each
 * buffer enforces that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;
using System.IO;

namespace PrireBex.Networking.Messaging
{
    using PrireBex.Networking.Sync;
    using PrireBex.Networking.Messaging.MessageHandlers;

    public class MessageManager
    {
        /// <summary>
        /// Keyed by each handler's HandledMessageID. The 16-bit type read from an incoming packet
        /// is looked up here.
        /// </summary>
        public Dictionary<ushort, NetworkMessageHandler> NetworkMessageHandlers { get; private set; }

        public void AddMessageHandler(NetworkMessageHandler mh){
            // Adding a second handler for a message type already in use throws, so each type maps
            // to exactly one handler.
            if (NetworkMessageHandlers.ContainsKey(mh.HandledMessageID))
                throw new Exception("Cannot add the same message handler twice!");

            // The handler is given this manager before it becomes reachable through the
            // dictionary.
            mh.Manager = this;
            NetworkMessageHandlers.Add(mh.HandledMessageID, mh);
        }

        public NetworkManager Manager { get; private set; }
        public PacketReader PacketReader { get; private set; }
        public PacketWriter PacketWriter { get; private set; }

        // shadow message packets
        private bool WritingShadowMessagePacket = false;
        /// <summary>
        /// One shared writer. The WritingShadowMessagePacket flag allows only one shadow message to
        /// be open at a time.
        /// </summary>
        private PacketWriter ShadowMessageWriter = new PacketWriter();

        //Sync messages - just one at a time, so if you want to buffer you better change the structure
        public bool WritingSyncPacket = false;
        /// <summary>
        /// Holds one sync packet at a time, which starts with the 16-bit SystemMessageTypes value
        /// written by BeginSyncPacket.
        /// </summary>
        public PacketWriter SyncPacketWriter = new PacketWriter();
        /// <summary>
        /// Decides whether WriteSyncMessage puts a byte count in front of each object.
        /// </summary>
        private SystemMessageTypes SyncPacketType = SystemMessageTypes.ShadowSyncRequest;

        public MessageManager(NetworkManager nm)
        {
            NetworkMessageHandlers = new Dictionary<ushort, NetworkMessageHandler>();
            PacketReader = new PacketReader();
            PacketWriter = new PacketWriter();
            // Manager must be set before InitializeSystemMessageHandlers runs, because that method
            // reads Manager.ParentModule.
            Manager = nm;
            InitializeSystemMessageHandlers();
        }

        /// <summary>
        /// Registers the built-in handlers. Calling it a second time throws from AddMessageHandler,
        /// because every ID is already present.
        /// </summary>
        public void InitializeSystemMessageHandlers()
        {
            MH_ShadowSyncRequest sync_request_mh = new MH_ShadowSyncRequest(Manager.ParentModule);
            AddMessageHandler(sync_request_mh);

            MH_CreateEntity create_entity_mh = new MH_CreateEntity(Manager.ParentModule);
            AddMessageHandler(create_entity_mh);

            MH_GameModuleEvent event_mh = new MH_GameModuleEvent(Manager.ParentModule);
            AddMessageHandler(event_mh);

            MH_SystemEvent sys_event_mh = new MH_SystemEvent(Manager.ParentModule);
            AddMessageHandler(sys_event_mh);

            MH_PlayerScoreChange score_change_mh = new MH_PlayerScoreChange(Manager.ParentModule);
            AddMessageHandler(score_change_mh);

            MH_ShadowMethodInvoke method_invoke_mh = new MH_ShadowMethodInvoke(Manager.ParentModule);
            AddMessageHandler(method_invoke_mh);

            MH_ShadowMessage shadow_message_mh = new MH_ShadowMessage(Manager.ParentModule);
            AddMessageHandler(shadow_message_mh);

            MH_UnlockAwards unlock_awards = new MH_UnlockAwards(Manager.ParentModule);
            AddMessageHandler(unlock_awards);

            MH_InitialDataRequest initial_data_request = new MH_InitialDataRequest(Manager.ParentModule);
            AddMessageHandler(initial_data_request);

            MH_PlayerSettings player_settings = new MH_PlayerSettings(Manager.ParentModule);
            AddMessageHandler(player_settings);

            MH_RequestEntityInitialSync request_entity_sync = new MH_RequestEntityInitialSync(Manager.ParentModule);
            AddMessageHandler(request_entity_sync);
        }

        ///Normal Messages
        public void SendMessageToServer(NetworkMessage nm, LocalNetworkGamer gamer, SendDataOptions options)
        {
            // In a local session nothing is sent, and the message is not even written.
            if (Manager.ActiveSession.SessionType == NetworkSessionType.Local)
                return;

            // The shared writer is locked so that concurrent sends cannot interleave their bytes.
            // Each packet is the message type followed by the message's own Write output.
            lock (PacketWriter)
            {
                PacketWriter.Write(nm.MessageType);

                nm.Write(PacketWriter);

                gamer.SendData(PacketWriter, options, Manager.ActiveSession.Host);
            }
        }

        public void SendMessageToClient(LocalNetworkGamer src, NetworkMessage nm, NetworkGamer gamer, SendDataOptions options)
        {
            if (Manager.ActiveSession.SessionType == NetworkSessionType.Local)
                return;

            lock (PacketWriter)
            {
                PacketWriter.Write(nm.MessageType);

                nm.Write(PacketWriter);

                src.SendData(PacketWriter, options, gamer);
            }
        }

        public void SendMessageToAllClients(LocalNetworkGamer src, NetworkMessage nm, SendDataOptions options)
        {
            if (Manager.ActiveSession.SessionType == NetworkSessionType.Local)
                return;

            lock (PacketWriter)
            {
                PacketWriter.Write(nm.MessageType);
                nm.Write(PacketWriter);

                // With no recipient given, SendData delivers to every gamer in the session.
                src.SendData(PacketWriter, options);
            }
        }       

        ///ShadowMessages
        public PacketWriter BeginShadowMessage(ushort shadowID)
        {
            lock (ShadowMessageWriter)
            {
                // Opening a second shadow message before sending the first one throws.
                if (WritingShadowMessagePacket)
                    throw new Exception("You cannot begin writing another shadow message packet without ending the current one!");

                // The header is the ShadowMessage type and the shadow ID, two ushorts and 4 bytes
                // in all. The caller writes the body into the returned writer.
                ShadowMessageWriter.Write((ushort)SystemMessageTypes.ShadowMessage);
                ShadowMessageWriter.Write(shadowID);
                WritingShadowMessagePacket = true;
            }
            return ShadowMessageWriter;
        }

        public void SendShadowMessage()
        {
            // By default the message is sent reliably and in order.
            SendShadowMessage(SendDataOptions.InOrder | SendDataOptions.ReliableInOrder);
        }

        public void SendShadowMessage(SendDataOptions options)
        {
            lock (ShadowMessageWriter)
            {
                if (!WritingShadowMessagePacket)
                    throw new Exception("You cannot send a message without first writing one!");

                // The message is sent only if something follows the 4-byte header. A message with
                // no body is dropped by moving the writer back to the start.
                if (ShadowMessageWriter.Length > 4)
                {
                    // Always sent from the first local gamer.
                    LocalNetworkGamer lng = Manager.ActiveSession.LocalGamers[0];
                    lng.SendData(ShadowMessageWriter, options);
                }
                else
                    ShadowMessageWriter.Seek(0, SeekOrigin.Begin);

                // Cleared whether or not anything was sent, so the next BeginShadowMessage is
                // allowed.
                WritingShadowMessagePacket = false;
            }
        }

        ///Sync Packet
        public void BeginSyncPacket(SystemMessageTypes messageType)
        {
            // Only one sync packet may be open at a time. Beginning another before SendSyncPacket
            // throws.
            if (WritingSyncPacket)
                throw new Exception("You must send your previous SyncPacket before starting another!");

            // Leftover bytes from an earlier packet are thrown away by truncating the stream.
            if(SyncPacketWriter.Length > 0){
                SyncPacketWriter.Position = 0;
                SyncPacketWriter.BaseStream.SetLength(0);
            }
            WritingSyncPacket = true;

            // The packet starts with the message type as a ushort, 2 bytes. SendSyncPacket relies
            // on this to spot an empty packet.
            SyncPacketWriter.Write((ushort)messageType);
            SyncPacketType = messageType;
        }

        /// <summary>
        /// Writes the given INetworkSyncObject to the SyncPacket.
        /// </summary>
        /// <param name="so">The object to write synchronization data for.</param>
        public void WriteSyncMessage(INetworkSyncObject so)
        {
            // In ShadowSyncRequest packets each object's bytes come after a 2-byte count of them.
            // Other packet types write their objects back to back.
            if (SyncPacketType == SystemMessageTypes.ShadowSyncRequest)
            {
                int start = SyncPacketWriter.Position;
                SyncPacketWriter.Write((ushort)0);
                //write sync object
                so.WriteNetworkSync(SyncPacketWriter);
                //get checksum
                ushort checksum = (ushort)(SyncPacketWriter.Position - start);
                // The count includes the 2-byte prefix itself, so an object writing 10 bytes gives
                // 12. It can be 0 only if the total wraps past the ushort range.
                if (checksum == 0)
                    throw new Exception("Checksum should never be a value of 0!");
                //seek to checksum's value, and put the checksum in
                SyncPacketWriter.Position = start;
                // A placeholder 0 was written first and is overwritten here. The writer then
                // returns to the end for the next object.
                SyncPacketWriter.Write(checksum);

                //seek to end of packet again, for future sync messages
                SyncPacketWriter.Seek(0, SeekOrigin.End);
            }
            else
            {
                so.WriteNetworkSync(SyncPacketWriter);
            }
        }

        public void SendSyncPacket()
        {
            //If the session has ended, we should CLEAR our packet and get out.
            if (Manager.ActiveSession.SessionState == NetworkSessionState.Ended)
            {
                // An ended session throws the packet away and clears the flag without sending,
                // even if no packet was begun.
                SyncPacketWriter.Position = 0;
                SyncPacketWriter.BaseStream.SetLength(0);
                WritingSyncPacket = false;
            }
            else
            {
                if (!WritingSyncPacket)
                    throw new Exception("You must begin a SyncPacket before sending it!");

                if (Manager.ActiveSession.LocalGamers.Count == 0)
                    throw new Exception("No local gamers in this network session; no entities to Sync.... ever.");

                // A packet that holds only its 2-byte type is emptied instead of sent.
                if (SyncPacketWriter.Length > 2) // 2 because it is writing a UInt16 at positon 0
                {
                    //HOST:
                    LocalNetworkGamer host_gamer = Manager.ActiveSession.LocalGamers[0];
                    // Sent reliably and in order from the first local gamer to every gamer in the
                    // session.
                    host_gamer.SendData(SyncPacketWriter, SendDataOptions.ReliableInOrder);
                }
                else
                {
                    SyncPacketWriter.Position = 0;
                    SyncPacketWriter.BaseStream.SetLength(0);
                }

                // Cleared in both branches, so the next BeginSyncPacket can proceed.
                WritingSyncPacket = false;
            }
        }

        /// <summary>
        /// Forces the given INetworkSyncObject to be sent immediately (doesn't take into account connection quality)
        /// </summary>
        /// <param name="so">The object to synchronize.</param>
        public void ForceSyncNow(INetworkSyncObject so)
        {
            // Runs a whole begin, write and send cycle. It throws if another sync packet is
            // already open, because BeginSyncPacket checks the flag.
            lock (SyncPacketWriter)
            {
                BeginSyncPacket(SystemMessageTypes.ShadowSyncRequest);

                WriteSyncMessage(so);

                SendSyncPacket();
            }   
        }

        /// <summary>
        /// Host should call this.
        /// </summary>
        /// <param name="gamerServer">The local gamer receiving the data.</param>
        public void ReceiveMessagesFromGamers(LocalNetworkGamer gamerServer)
        {
            lock (PacketReader)
            {
                NetworkGamer gamer;
                // Drains every packet queued for this local gamer in one call.
                while (gamerServer.IsDataAvailable)
                {
                    gamerServer.ReceiveData(PacketReader, out gamer);

                    //Ignore data sent from ourselves, or from a gamer who has left (no sender)
                    if (gamer == null || gamer.IsLocal)
                    {
                        // Such packets are skipped by moving the reader to its end.
                        PacketReader.Position = PacketReader.Length; //sets position to 'eof'
                        continue;
                    }

                    // The first two bytes are the message type, matching what the Send methods
                    // write.
                    ushort type = PacketReader.ReadUInt16();

                    NetworkMessageHandler hdlr;
                    if (!NetworkMessageHandlers.TryGetValue(type, out hdlr))
                    {
                        //Ignore message types we have no handler for
                        PacketReader.Position = PacketReader.Length;
                        continue;
                    }

                    // The handler is locked while it reads. Afterwards the reader is moved to its
                    // end, so every packet counts as fully consumed even if the handler read only
                    // part of it.
                    lock (hdlr)
                        hdlr.HandleIncomingMessage(PacketReader);
                    if(PacketReader.Position != PacketReader.Length)
                        PacketReader.Position = PacketReader.Length;
                }
            }
        }
    }
}
