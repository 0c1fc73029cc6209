namespace MIConvexHull
{
    /// <summary>
    /// Defines the vertex of a triangulation or convex hull.
    /// </summary>
    public interface IVertex
    {
        /// <summary>
        /// N-dimensional position.
        /// </summary>
        double[] Position { get; }
    }
}
