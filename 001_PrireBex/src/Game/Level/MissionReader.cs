/*
 * Content pipeline reader for Mission. Its fields are read in a fixed order (gravity, level, size,
 * entities, settings), which must match the order in which the content was written.
 */
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace PrireBex.Game.Level
{
    public class MissionReader : ContentTypeReader<Mission>
    {
        protected override Mission Read(ContentReader input, Mission existingInstance)
        {
            // When the content manager supplies no instance, one is made with
            // Mission.CreateNewMission.
            if (existingInstance == null) existingInstance = Mission.CreateNewMission();
            existingInstance.Gravity = input.ReadVector2();
            existingInstance.Level = input.ReadObject<Level>();
            existingInstance.MissionSize = input.ReadVector2();
            existingInstance.Entities = input.ReadObject<List<MissionEntity>>();
            existingInstance.MissionSettings = input.ReadObject<int[]>();
            return existingInstance;
        }
    }
}
