namespace SeltaVex
{
	/// <summary>The popups, by the names Scene opens them with.</summary>
	public enum WindowType
	{
		ReadyPopup,
		StorePopup,
		NetworkErrorPopup,
		BoosterPopup,
		SettingPopup,
		QuestPopup,
		QuitPopup,
		RestorePopup,
	}
}
