/// <summary>
/// Loop walkers start the spline over at its end; Pool walkers go back to their pool there.
/// </summary>
public enum SplineWalkerMode
{
	Loop,
	Pool
}
