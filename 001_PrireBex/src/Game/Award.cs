using Microsoft.Xna.Framework.GamerServices;

namespace PrireBex.Game
{
    /// <summary>
    /// New: Awards define custom achievements a user can earn. They are the same 
    /// as an Achievement but are not dependent on the Achievement Service.
    /// </summary>
    public class Award
    {
        public ushort ID;

        public string Title;

        public string Description;

        public bool Unlocked;

        /// <summary>
        /// Creates a new Award
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="title">The title.</param>
        /// <param name="desc">The desc.</param>
        public static Award Create(ushort id, string title, string desc)
        {
            return new Award()
            {
                ID = id,
                Title = title,
                Description = desc
            };
        }


    }
}
