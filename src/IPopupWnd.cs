/// <summary>A popup's handler: Scene calls OnEnterPopup when it opens and OnLeavePopup when it closes.</summary>
public interface IPopupWnd
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}
