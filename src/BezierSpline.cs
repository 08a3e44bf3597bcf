using UnityEngine;

/// <summary>
/// Cubic Bezier curves joined end to end: points 0-3 make the first curve, 3-6 the second, and so
/// on, so the array holds 1 + 3 * CurveCount local points. t runs from 0 to 1 over the whole
/// spline.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	[SerializeField] private Vector3[] m_points = new Vector3[] { Vector3.zero, Vector3.forward, Vector3.forward * 2, Vector3.forward * 3 };

	public int CurveCount => (m_points.Length - 1) / 3;

	public Vector3 GetPoint(float t)
	{
		int i = GetCurveStart(ref t);
		return transform.TransformPoint(Bezier.GetPoint(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t));
	}

	public Vector3 GetVelocity(float t)
	{
		int i = GetCurveStart(ref t);
		// A local direction, so the transform's position is taken back off.
		return transform.TransformPoint(Bezier.GetFirstDerivative(m_points[i], m_points[i + 1], m_points[i + 2], m_points[i + 3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}

	/// <summary>
	/// Turns the spline's t into the first point of its curve and the t on that curve; with 2
	/// curves, 0.75 is the middle of the second one.
	/// </summary>
	private int GetCurveStart(ref float t)
	{
		if (t >= 1f)
		{
			t = 1f;
			return m_points.Length - 4;
		}
		t = Mathf.Clamp01(t) * CurveCount;
		int curve = (int)t;
		t -= curve;
		return curve * 3;
	}
}
