namespace ProGrids
{
    /// <summary>
    /// Defines various axis types.
    /// </summary>
    public enum Axis
    {
        /// <summary>
        /// No axis
        /// </summary>
        None = 0,

        /// <summary>
        /// X axis
        /// </summary>
        X = 1,

        /// <summary>
        /// Y axis
        /// </summary>
        Y = 2,

        /// <summary>
        /// Z axis
        /// </summary>
        Z = 4,

        /// <summary>
        /// Negative X axis
        /// </summary>
        NegX = 8,

        /// <summary>
        /// Negative Y axis
        /// </summary>
        NegY = 22,

        /// <summary>
        /// Negative Z axis
        /// </summary>
        NegZ = 50
    }
}
