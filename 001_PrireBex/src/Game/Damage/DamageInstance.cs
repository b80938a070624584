/*
 * Records an amount of damage dealt from one player to another.
 */
namespace PrireBex.Game.Damage
{
    public class DamageInstance
    {
        public Player Source;
        public uint Damage;
        public Player Destination;
    }
}
