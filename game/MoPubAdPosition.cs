/// <summary>
/// Same seven names in the same order as MoPubAdPlacement, so integer casts between them match.
/// </summary>
public enum MoPubAdPosition
{
	TopLeft,
	TopCenter,
	TopRight,
	Centered,
	BottomLeft,
	BottomCenter,
	BottomRight
}
