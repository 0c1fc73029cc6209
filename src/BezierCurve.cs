using UnityEngine;

/// <summary>
/// A path of cubic Bezier segments. Points are local to this transform: 0-3 make the first
/// segment, 3-6 the next, and so on, so a path holds 3n+1 points. T runs 0..1 along the whole path.
/// </summary>
public class BezierCurve : MonoBehaviour
{
	public Vector3[] Points = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };

	private const int StepsPerSegment = 20;

	public Vector3 GetPoint(float T)
	{
		int I;
		T = GetSegment(T, out I);
		float U = 1f - T;
		return transform.TransformPoint(Points[I] * (U * U * U) + Points[I + 1] * (3f * U * U * T) + Points[I + 2] * (3f * U * T * T) + Points[I + 3] * (T * T * T));
	}

	/// <summary>
	/// The normalized world-space tangent (first derivative) at T.
	/// </summary>
	public Vector3 GetDirection(float T)
	{
		int I;
		T = GetSegment(T, out I);
		float U = 1f - T;
		Vector3 Velocity = (Points[I + 1] - Points[I]) * (3f * U * U) + (Points[I + 2] - Points[I + 1]) * (6f * U * T) + (Points[I + 3] - Points[I + 2]) * (3f * T * T);
		return (transform.TransformPoint(Velocity) - transform.position).normalized;
	}

	/// <summary>
	/// World length of the path, summed over straight steps along it.
	/// </summary>
	public float GetLength()
	{
		int Steps = StepsPerSegment * ((Points.Length - 1) / 3);
		float Length = 0f;
		Vector3 LastPoint = GetPoint(0f);
		for (int i = 1; i <= Steps; i++)
		{
			Vector3 NextPoint = GetPoint((float)i / Steps);
			Length += Vector3.Distance(LastPoint, NextPoint);
			LastPoint = NextPoint;
		}
		return Length;
	}

	/// <summary>
	/// Turns the path-wide T into the first point index of its segment and the T within it.
	/// </summary>
	private float GetSegment(float T, out int I)
	{
		int Segments = (Points.Length - 1) / 3;
		if (T >= 1f)
		{
			I = (Segments - 1) * 3;
			return 1f;
		}

		T = Mathf.Clamp01(T) * Segments;
		int Segment = Mathf.FloorToInt(T);
		I = Segment * 3;
		return T - Segment;
	}
}
