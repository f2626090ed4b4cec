/// <summary>
/// Seven screen anchors, three top, one centered and three bottom, numbered 0 to 6.
/// </summary>
public enum MoPubAdPlacement
{
	TopLeft,
	TopCenter,
	TopRight,
	Centered,
	BottomLeft,
	BottomCenter,
	BottomRight
}
