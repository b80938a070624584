namespace PrireBex.Physics
{
    /// <summary>Selects a link type</summary>
    public enum LinkType
    {
        /// <summary>Creates a revolute joint.</summary>
        RevoluteJoint = 0,

        /// <summary>Creates a pin joint.</summary>
        PinJoint,

        /// <summary>Creates a slider joint.</summary>
        SliderJoint,

        /// <summary>Creates a linear spring.</summary>
        LinearSpring,
    }
}
