// The dungeon builder's scenes: BuilderSelectionScene (the online dungeon list, and the three
// drafts behind the carpet) and BuilderBuilderScene (one draft's five card rows, the hero card and
// the main button), the prefabs their scripts load, and the playtest and custom result menus that
// a builder or online run ends in (GameScene).
public static partial class Scenes
{
	// the list and the drafts swap under the carpet; the load button follows the last row
	const string BuilderSelectionScene = @"
BuilderSelectionScene #scene
  DungeonSelectionController +DungeonSelectionController DungeonSelectionController.carpet=@carpet DungeonSelectionController.scrollUI=@scrollUI DungeonSelectionController.loadItem=@loadItem DungeonSelectionController.drafts=@DraftController
  DraftController +draftController draftController.closeBtnSelection=@closeBtnSelection draftController.closeBtnDraft=@closeBtnDraft draftController.builderButton=@builderButton draftController.draftUI=@DraftUI draftController.DraftUI=@DraftUI draftController.BrowseUI=@BrowseUI
  tk2dCamera +Camera
    Anchor (UpperCenter)
  Scaler
    bg +switchBuilderBg
    tavern +moveTavern
    lurchi +moveLurchi
    BrowseUI
      scrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.contentContainer=@scrollUI/Content
        Content
          loadItem +selectionLoadController
            loadButton #button
      builderButton #button
    DraftUI !
    closeBtnSelection #button
    closeBtnDraft #button !
    carpet pos=0,1900
  UI
";

	// the value cards' minus and plus buttons are their own children; shieldCardsUI gives the
	// tutorial bubble's height
	const string BuilderBuilderScene = @"
BuilderBuilderScene #scene
  BuilderController +builderController +FingerUpDetector builderController.closeBtn=@closeBtn builderController.builderButton=@builderButton builderController.playerCard=@playerCard builderController.addMonsterButton=@addMonsterButton builderController.monsterCard=@monsterCard builderController.monsterScrollUI=@monsterScrollUI builderController.addSwordButton=@addSwordButton builderController.swordCard=@swordCard builderController.swordScrollUI=@swordScrollUI builderController.addShieldButton=@addShieldButton builderController.shieldCard=@shieldCard builderController.shieldScrollUI=@shieldScrollUI builderController.addPotionButton=@addPotionButton builderController.potionCard=@potionCard builderController.potionScrollUI=@potionScrollUI builderController.addCoinButton=@addCoinButton builderController.coinCard=@coinCard builderController.coinScrollUI=@coinScrollUI
  tk2dCamera +Camera
    Anchor (UpperCenter)
  Scaler
    bg +switchBuilderBg
    Layout +moveBuilderUI
      closeBtn #button
      builderButton #button
      playerCard +cardValueController cardValueController.cardValue=13 cardValueController.maxValue=20 cardValueController.minusButton=@playerCard/minusButton cardValueController.plusButton=@playerCard/plusButton
        minusButton #button
        plusButton #button
      monsterCardsUI pos=0,-400
        monsterCard +cardValueController cardValueController.minusButton=@monsterCard/minusButton cardValueController.plusButton=@monsterCard/plusButton
          minusButton #button
          plusButton #button
        addMonsterButton #button
        monsterScrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@monsterScrollUI/Content
          Content
      swordCardsUI pos=0,-600
        swordCard +cardValueController cardValueController.minusButton=@swordCard/minusButton cardValueController.plusButton=@swordCard/plusButton
          minusButton #button
          plusButton #button
        addSwordButton #button
        swordScrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@swordScrollUI/Content
          Content
      shieldCardsUI pos=0,-800
        shieldCard +cardValueController cardValueController.minusButton=@shieldCard/minusButton cardValueController.plusButton=@shieldCard/plusButton
          minusButton #button
          plusButton #button
        addShieldButton #button
        shieldScrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@shieldScrollUI/Content
          Content
      potionCardsUI pos=0,-1000
        potionCard +cardValueController cardValueController.minusButton=@potionCard/minusButton cardValueController.plusButton=@potionCard/plusButton
          minusButton #button
          plusButton #button
        addPotionButton #button
        potionScrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@potionScrollUI/Content
          Content
      coinCardsUI pos=0,-1200
        coinCard +cardValueController cardValueController.minusButton=@coinCard/minusButton cardValueController.plusButton=@coinCard/plusButton
          minusButton #button
          plusButton #button
        addCoinButton #button
        coinScrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@coinScrollUI/Content
          Content
  UI
";

	const string selectionItem = @"
selectionItem +selectionItemController selectionItemController.playButton=@playButton
  playButton #button
";
	/// <summary>
	/// draftButton is the only object of that name in the table, so the bare name needs no path.
	/// The "button" tag is set through GameObject.tag, which throws in Unity when the tag is not
	/// defined in the project, so every table using '#button' depends on that tag existing.
	/// </summary>
	const string draftItem = @"
draftItem +draftItemController draftItemController.draftButton=@draftButton
  draftButton #button
";
	/// <summary>
	/// removeButton has no pos token, and SetParent is called with false, so its local position
	/// stays at zero. It therefore sits at the item's origin wherever the item is placed.
	/// </summary>
	const string builderCardItem = @"
builderCardItem +builderCardItemController builderCardItemController.removeButton=@removeButton
  removeButton #button
";
	/// <summary>
	/// One line with one component and no assignments: Build queues no settings, and the returned
	/// root is this object.
	/// </summary>
	const string builderTutorialBubble = @"
builderTutorialBubble +tutorialBubbleController
";

	// GameScene: the end of a playtest and of an online dungeon's run, with the five ability cards
	const string playtestMenu = @"
playtestMenu +playtestMenuController playtestMenuController.cardIcons=@icon0,@icon1,@icon2,@icon3,@icon4
  icon0
  icon1
  icon2
  icon3
  icon4
";
	const string customResultMenu = @"
customResultMenu +customResultController customResultController.cardIcons=@icon0,@icon1,@icon2,@icon3,@icon4 customResultController.scrollUI=@scrollUI
  icon0
  icon1
  icon2
  icon3
  icon4
  scrollUI +tk2dUIScrollableArea tk2dUIScrollableArea.contentContainer=@Content
    Content
";
	/// <summary>
	/// The icons are indented one step below the root, so they are its children. The list is filled
	/// in the same order as in playtestMenu and customResultMenu, with icon0 first.
	/// </summary>
	const string customScoreItem = @"
customScoreItem +customScoreItemController customScoreItemController.cardIcons=@icon0,@icon1,@icon2,@icon3,@icon4
  icon0
  icon1
  icon2
  icon3
  icon4
";

	// the builder's share menus: their parts are made as the builder asks for them
	const string BlankBuilder = @"
dungeonNameMenu uploadMenu uploadCompleteMenu
";
}
