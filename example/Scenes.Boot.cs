// The boot scene: the engine's first scene, never unloaded. Its mainController loads StartScene;
// it holds what every scene finds by name (MainController, tk2dCameraMain with ScalerMain for the
// loading banner, Sound, SoundManager, the store managers) and the objects that live through the
// whole run (the ads manager, the back key, the language, the scripts that no scene names: the
// frame counter, the watermark). Its objects carry no "scene" tag.
public static partial class Scenes
{
	const string Boot = @"
MainController +mainController mainController.camera=@tk2dCameraMain
tk2dCameraMain +Camera +cameraResize
  Anchor (UpperCenter) pos=0,568
    ScalerMain
Sound +audioController
SoundManager +SoundManager +SoundManagerController
AndroidStoreManager +androidStoreManager
AmazonStoreManager +amazonStoreManager
AdsManager +androidAdsManager
BackButton +backButtonController
LanguageController +LanguageController
Debug +HUDFPS +UniSWFWaterMarkLogo +resize +dontDestroyOnLoad +outlineTest
";

	// the loading banner that mainController drops under ScalerMain while a scene changes
	const string loadOverlayBanner = @"
loadOverlayBanner +removeOverlay
  loadAnim
  loadText
";

	const string Chartboost = @"
Chartboost +Chartboost
";
}
