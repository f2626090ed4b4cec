/// <summary>
/// Four banner sizes whose names give width by height, numbered 0 to 3.
/// </summary>
public enum MoPubBannerType
{
	Size320x50,
	Size300x250,
	Size728x90,
	Size160x600
}
