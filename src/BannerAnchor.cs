/// <summary>Whether the ad banner is shown at the bottom of the screen.</summary>
public class BannerAnchor
{
	public static bool BannerActive { get; set; }
}
