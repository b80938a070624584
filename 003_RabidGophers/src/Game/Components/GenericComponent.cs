namespace RabidGophers.Game.Components
{
    /// <summary>
    /// Represents the most general ingame component
    /// </summary>
    abstract class GenericComponent
    {
        #region Protecteds
        /// <summary>
        /// Parent game module
        /// </summary>
        protected RabidGophersModule ParentModule;
        #endregion

        #region Constructor
        /// <summary>
        /// Class constructor.
        /// </summary>
        public GenericComponent(RabidGophersModule module) 
        {
            ParentModule = module;
        }
        #endregion
    }
}
