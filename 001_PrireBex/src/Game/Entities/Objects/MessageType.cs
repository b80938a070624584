/*
 * The first byte of a PowerupContainer's shadow message, saying what the rest of it holds.
 */
namespace PrireBex.Game.Entities.Objects
{
    public enum MessageType : byte
    {
        /// <summary>Followed by the ushort id of the entity the powerup was given to.</summary>
        GivePowerup
    }
}
