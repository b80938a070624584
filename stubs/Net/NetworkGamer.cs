/*
 * Stands in for XNA 3.1's NetworkGamer and LocalNetworkGamer. Each NetworkSession object (one
 * machine) has its own gamer objects: its own gamers are LocalNetworkGamers with a receive queue,
 * the other machines' gamers are NetworkGamers carrying the same Id.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, byte id, string gamertag, NetworkMachine machine)
        {
            this.Session = session;
            this.Id = id;
            this.Gamertag = gamertag;
            this.Machine = machine;
        }

        /// <summary>
        /// The same on every machine of the session.
        /// </summary>
        public byte Id { get; private set; }

        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return this.Id == this.Session.Shared.HostId; } }
        public bool IsGuest { get { return false; } }
        public NetworkMachine Machine { get; private set; }
        public NetworkSession Session { get; private set; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<(byte[] Data, NetworkGamer Sender)> ReceivedPackets = new Queue<(byte[] Data, NetworkGamer Sender)>();

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag, session.OwnMachine)
        {
            this.SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable
        {
            get
            {
                lock (ReceivedPackets)
                    return ReceivedPackets.Count > 0;
            }
        }

        /// <summary>
        /// Sends the packet to every gamer in the session, this one included, and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            this.Session.Send(this, data.TakeData(), null);
        }

        /// <summary>
        /// Sends the packet to one gamer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            this.Session.Send(this, data.TakeData(), recipient);
        }

        /// <summary>
        /// Puts the oldest received packet into the reader and returns its length in bytes.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            (byte[] Data, NetworkGamer Sender) packet;
            lock (ReceivedPackets)
                packet = ReceivedPackets.Dequeue();

            data.Fill(packet.Data);
            sender = packet.Sender;
            this.Session.CountReceived(packet.Data.Length);
            return packet.Data.Length;
        }

        internal void Deliver(byte[] data, NetworkGamer sender)
        {
            lock (ReceivedPackets)
                ReceivedPackets.Enqueue((data, sender));
        }
    }
}
