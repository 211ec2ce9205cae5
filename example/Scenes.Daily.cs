// The daily dungeon's prefabs: the result book of a daily run (GameScene), with the day's winners
// in its scroll list and the player's own row, hidden until the server has ranked a win; and the
// daily start's error popup, blank: the scripts find its parts (text, timeText, button) by name.
// (usernameMenu, which the settings menu shares, and the winners' rows are in Scenes.Trophy.cs.)
public static partial class Scenes
{
	const string dailyResultMenu = @"
dailyResultMenu +dailyResultController dailyResultController.content=@content dailyResultController.userScoreItem=@userScoreItem dailyResultController.userRank=@userRank dailyResultController.userScore=@userScore dailyResultController.userName=@userName dailyResultController.cardIcons=@cardIcon0,@cardIcon1,@cardIcon2,@cardIcon3,@cardIcon4
  cardIcon0
  cardIcon1
  cardIcon2
  cardIcon3
  cardIcon4
  ScrollableArea_Vertical
    content
  userScoreItem !
    userRank
    userScore
    userName
";

	const string BlankDaily = @"
dailyErrorMenu
";
}
