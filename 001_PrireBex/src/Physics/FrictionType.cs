namespace PrireBex.Physics
{
    /// <summary>
    /// Defines how friction interacts in a collision between two surfaces.
    /// </summary>
    public enum FrictionType
    {
        /// <summary>Average the two friction coefficients.</summary>
        Average,

        /// <summary>Use the lower of the two friction coefficients.</summary>
        Minimum
    }
}
