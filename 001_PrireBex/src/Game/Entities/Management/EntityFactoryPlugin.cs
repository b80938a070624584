/*
 * Links entity type names to numeric ids and builds entities from those ids. A plugin registers
 * its names with EntityTypeLibrary and removes them by name; CreateEntity later turns an id back
 * into a new object. The default plugin pairs eight names with ids 1001 to 1008, and its
 * constructor switch has to use the same numbers as its registration table.
 */
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Objects;
using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Spawn;

namespace PrireBex.Game.Entities.Management
{
    /// <summary>
    /// Base for plugins: each subclass supplies its own id table, the matching removal list and the
    /// switch that constructs entities for those ids.
    /// </summary>
    public abstract class EntityFactoryPlugin
    {
        // Methods
        public abstract Entity CreateEntity(ushort t, PrireBex.Game.GameModule game, PrireBex.Game.Player p);
        public abstract void RegisterEntityTypes();
        public abstract void UnRegisterEntityTypes();


        protected EntityFactoryPlugin() { }
    }
    public class DefaultEntityPlugin : EntityFactoryPlugin
    {
        public override void RegisterEntityTypes()
        {
            // Each id registered here needs a matching case in CreateEntity; an id registered
            // without a case would build as null.
            EntityTypeLibrary.CreateLookup("RigidDecoration", 1001);
            EntityTypeLibrary.CreateLookup("ParticleEmitter", 1002);
            EntityTypeLibrary.CreateLookup("Platform", 1003);
            EntityTypeLibrary.CreateLookup("Door", 1004);
            EntityTypeLibrary.CreateLookup("PlayerSpawnPoint", 1005);
            EntityTypeLibrary.CreateLookup("DestructableRigidDecoration", 1006);
            EntityTypeLibrary.CreateLookup("TriggerEntity", 1007);
            EntityTypeLibrary.CreateLookup("SoundEmitter", 1008);
        }
        /// <summary>
        /// Removes the lookups by the same names registered above, so a name changed in one list
        /// must change in the other too.
        /// </summary>
        public override void UnRegisterEntityTypes()
        {
            EntityTypeLibrary.DestroyLookup("RigidDecoration");
            EntityTypeLibrary.DestroyLookup("ParticleEmitter");
            EntityTypeLibrary.DestroyLookup("Platform");
            EntityTypeLibrary.DestroyLookup("Door");
            EntityTypeLibrary.DestroyLookup("PlayerSpawnPoint");
            EntityTypeLibrary.DestroyLookup("DestructableRigidDecoration");
            EntityTypeLibrary.DestroyLookup("TriggerEntity");
            EntityTypeLibrary.DestroyLookup("SoundEmitter");
        }
        /// <summary>
        /// Builds a new entity for id t, passing the module, the owning player and the id itself to
        /// its constructor; for example 1004 yields a Door carrying type 1004. Any id outside 1001
        /// to 1008 falls through the switch and returns null, so callers must check the result.
        /// </summary>
        public override Entity CreateEntity(ushort t, GameModule game, Player player)
        {
            switch (t)
            {
                case 1001:
                    return new RigidDecoration(game, player, t);
                case 1002:
                    return new ParticleEmitter(game, player, t);
                case 1003:
                    return new Platform(game, player, t);
                case 1004:
                    return new Objects.Door(game, player, t);
                case 1005:
                    return new PlayerSpawnPoint(game, player, t);
                case 1006:
                    return new DestructableRigidDecoration(game, player, t);
                case 1007:
                    return new TriggerEntity(game, player, t);
                case 1008:
                    return new SoundEmitter(game, player, t);
            }
            return null;
        }
    }
}
