/// <summary>A scene's handler: Scene.ChangeTo calls OnLeaveScene on the old one and OnEnterScene on the new.</summary>
public interface IGameScene
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}
