// StartScene: the tavern with the main menu (startController and dailyDungeonController on
// "StartController"), and the prefabs its scripts load: the music tracks, the popups and the
// smoke puffs. The menu buttons that LocalizeUI finds by name are named like their labels.
public static partial class Scenes
{
	const string StartScene = @"
StartScene #scene
  StartController +startController +dailyDungeonController +TapRecognizer startController.btnNormal=@Normal startController.btnConstructed=@btnConstructed startController.btnConstructedLocked=@btnConstructedLocked startController.btnShop=@Collection startController.btnSettings=@btnSettings startController.btnTrophy=@Trophy startController.btnPlay=@Play startController.btnDaily=@btnDaily startController.btnDailyLocked=@btnDailyLocked startController.btnQuests=@Quests startController.btnDungeonBuilder=@btnDungeonBuilder startController.btnDungeonBuilderLocked=@btnDungeonBuilderLocked startController.gameCamera=@tk2dCamera startController.foxShadow=@foxShadow startController.lizzardShadow=@lizzardShadow startController.unlockKeyIcon=@unlockKeyIcon startController.Scaler=@Scaler
  tk2dCamera +Camera
    // the top centre of the 640 x 1136 screen: the intro slides Scaler up from the middle to here
    Anchor (UpperCenter) pos=0,568
  Scaler
    Play #button
    Normal #button
    btnConstructed #button
    btnConstructedLocked #button !
    Collection #button
    Trophy #button
    Quests #button
    btnDaily #button
    btnDailyLocked #button !
    btnDungeonBuilder #button
    btnDungeonBuilderLocked #button !
    unlockKeyIcon +shakeKey
  UI +moveUI
    btnSettings #button pos=-512,9,0 +batController
    soundToggle +soundToggle
  tavern
    wall
    barellAndBanner
    rope
    balkenFake
      balkenChild
    smoke1
    smoke2
    smoke3
    smoke4
    fackel +fackelShineMove +fackelController
      fackelSpark
    gnom +gnomAnimationController
  ShadowScaler
    foxShadow
    lizzardShadow
  cameraOverlay
";

	// the music and ambience tracks that startController makes once; they live through the run
	const string Intro = @"
Intro +sharedAudio
";
	const string TaverneAtmo = @"
TaverneAtmo +sharedAudio
";
	const string MusicGame = @"
MusicGame +sharedAudio
";
	const string MusicTrader = @"
MusicTrader +sharedAudio
";

	const string messageMenu = @"
messageMenu +messageMenuController
";
	const string lockedMenu = @"
lockedMenu +lockedMenuController
";
	const string settingsMenuAndroid = @"
settingsMenuAndroid +settingsControllerAndroid
";
	const string settingsMenuAmazon = @"
settingsMenuAmazon +settingsControllerAmazon
";
	const string androidUnlockMenu = @"
androidUnlockMenu +androidUnlockMenuController
";
	const string dailyAdsMenu = @"
dailyAdsMenu +dailyAdsMenuController
";
	// the popups' smoke puffs go away by themselves
	const string smokePuffFx = @"
smokePuffFx +SortingLayerExposed +removeAfterTime removeAfterTime.timeToRemove=2
";
	// the daily dungeon's dimming overlay: blank
	const string BlankStartScene = @"
Overlay
";
}
