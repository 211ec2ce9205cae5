// TrophyScene: the leaderboards (gameCenterController), and the prefabs its scripts load: the six
// glasses, the leaderboard rows and the daily winners menu; with the popups of the settings menu:
// the statistics and the username entry. The list's glasses sit at the drag area's height, the
// close button left and the achievements button right of it, so that a drag from dragArea onto
// one of them (or onto a neighbouring glass) is the player's swipe to the next or previous board.
public static partial class Scenes
{
	const string TrophyScene = @"
TrophyScene #scene
  GameCenterController +gameCenterController +ScreenRaycaster +DragRecognizer gameCenterController.closeButton=@closeButton gameCenterController.gcButton=@gcButton gameCenterController.dailyButton=@dailyButton gameCenterController.moveList=@moveList gameCenterController.dragArea=@dragArea gameCenterController.scrollList=@scrollList gameCenterController.cam=@tk2dCamera
  tk2dCamera +Camera
    Anchor (UpperCenter)
      Scaler
        Layout
          TOP
            trophyHead +moveTrophyHead
          BOTTOM
            gameCircleLogo +amazonAnroidCheck
          moveList pos=0,-542
          dragArea pos=0,-500
          scrollList pos=0,-800
            Content
          closeButton #button pos=-250,-700
          gcButton #button pos=250,-700
          dailyButton #button pos=0,-1500
  UI
";

	// the glasses, each with its banner (dimmed unless its board is shown)
	const string Glass = @"
  banner
    text #trophyText
    icon #trophyIcon
";
	const string trophyGlass0 = "trophyGlass0 #glass" + Glass;
	const string trophyGlass1 = "trophyGlass1 #glass" + Glass;
	const string trophyGlass2 = "trophyGlass2 #glass" + Glass;
	const string trophyGlass3 = "trophyGlass3 #glass" + Glass;
	const string trophyGlass4 = "trophyGlass4 #glass" + Glass;
	const string trophyGlass5 = "trophyGlass5 #glass" + Glass;

	// the rows carry the Google and the Amazon row; the screen uses its build's one
	const string TrophyListItem = @"
TrophyListItem #listItem +trophyListItemControllerAndroid +trophyListItemControllerAmazon
  userImg +userImageControllerAndroid +userImageControllerAmazon
";
	const string TrophyListItemFriends = @"
TrophyListItemFriends #listItem +trophyListItemControllerAndroid +trophyListItemControllerAmazon
  userImg +userImageControllerAndroid +userImageControllerAmazon
";
	const string TrophyListItemStreak = @"
TrophyListItemStreak #listItem +trophyListItemStreakControllerAndroid +trophyListItemStreakControllerAmazon
  userImg +userImageControllerAndroid +userImageControllerAmazon
";

	// the daily winners, opened from the trophy screen
	const string dailyHighscoreMenu = @"
dailyHighscoreMenu +dailyHighscoreController
  daily_ScrollableArea_Vertical
";

	// opened from the settings menu
	const string statisticMenu = @"
statisticMenu +statisticController
";
	const string usernameMenu = @"
usernameMenu
  TextInput
    pretext
";

	const string BlankTrophy = @"
TrophyBgTop TrophyBgBottom TrophyBgTopRetina TrophyBgBottomRetina loadOverlay dailyResultListItem
";
}
