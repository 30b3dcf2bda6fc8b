/// <summary>
/// Camera operator of the castle (main) scene: pinch to zoom and slide to pan, which the tutorial
/// blocks while it points at something.
/// </summary>
public class MainMenuCameraOperator : BaseCameraOperator
{
}
