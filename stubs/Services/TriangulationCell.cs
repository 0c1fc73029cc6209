// Stand-in for MIConvexHull's TriangulationCell: the base type a triangulation's cells derive from (src/MIConvexHull names it).
namespace MIConvexHull
{
	public abstract class TriangulationCell<TVertex, TCell>
		where TCell : TriangulationCell<TVertex, TCell>
	{
	}
}
