// The boot scene: the engine's first scene, whose mainController loads StartScene.
public static partial class Scenes
{
	const string Boot = @"
MainController +mainController mainController.camera=@tk2dCameraMain
  tk2dCameraMain +Camera +cameraResize
";

	const string Blank = @"
";
}
