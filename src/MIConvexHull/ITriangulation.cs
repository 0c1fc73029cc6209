using System.Collections.Generic;

namespace MIConvexHull
{
    /// <summary>
    /// Defines a Delaunay triangulation
    /// </summary>
    public interface ITriangulation<TVertex, TCell>
        where TVertex : IVertex
        where TCell : TriangulationCell<TVertex, TCell>, new()
    {
        /// <summary>
        /// All cells of the Delaunay triangulation
        /// </summary>
        IEnumerable<TCell> Cells { get; }
    }
}
