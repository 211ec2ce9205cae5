// The game table (GameScene): the dealer, the room's four slots, the hero with his hands and
// backpack, the deck and the shop box, and the prefabs the table's scripts load or spawn.
public static partial class Scenes
{
	const string GameScene = @"
GameScene #scene
  GameController +gameController +audioController +ScreenRaycaster +DragRecognizer +FingerUpDetector +FingerDownDetector +LongPressRecognizer gameController.tableObj=@table gameController.scalerObj=@Scaler gameController.pauseBtnObj=@btnPause gameController.shopboxObj=@shopbox gameController.discard=@discard gameController.deckButton=@deckButton gameController.playerButton=@playerButton gameController.playerLeftHandButton=@playerLeftHandButton gameController.playerRightHandButton=@playerRightHandButton gameController.playerEquipHandButton=@playerEquipHandButton gameController.slot0=@slot0 gameController.slot1=@slot1 gameController.slot2=@slot2 gameController.slot3=@slot3 gameController.textMainDisplay=@textMainDisplay gameController.textDeck=@textDeck gameController.knifeIcon=@knifeIcon gameController.deckBg=@deckBg gameController.maskAnim=@maskAnim gameController.floatingCards=@floatingCards
  Scaler
    TOP
    BOTTOM
    GAMECLOTH
    Layout
      DM
      alchiFlameParticles
      alchiFlameLeft
      alchiFlameRight
      alchiJoyLoop +sharedAudio
      floatingCards +floatingCardController
      table
        slot0 pos=-450,-430
        slot1 pos=-150,-430
        slot2 pos=150,-430
        slot3 pos=450,-430
        deckButton pos=-300,-150
        deckBg pos=150,-150
          deckAnim
          maskAnim
          knifeIcon
          textDeck
          textMainDisplay
        shopbox +shopBoxAnimationController pos=460,-855
          discard #discard
        playerLeftHandButton #slot pos=-450,-1150
        playerButton #slot pos=-150,-1150
        playerRightHandButton #slot pos=150,-1150
        playerEquipHandButton #slot pos=450,-1150
      UI
        btnPause +batController pos=475,310
";

	// A card of the room, a hand or the backpack (cardData finds its parts by its own fields).
	const string card = "card #card +cardData";
	const string playerCard = "playerCard +playerCardController";
	const string avatar0 = "avatar0 +SortingLayerExposed";
	const string avatar0Android = "avatar0Android +SortingLayerExposed";
	const string avatar1 = "avatar1 +SortingLayerExposed";
	const string avatar2 = "avatar2 +SortingLayerExposed";
	const string avatar3 = "avatar3 +SortingLayerExposed";
	const string Keeper0 = "Keeper0 +keeperAnimationController";
	const string Keeper1 = "Keeper1 +keeperAnimationController";
	const string Keeper2 = "Keeper2 +keeperAnimationController";
	const string keeperDummy = "keeperDummy +keeperAnimationController";
	const string floater = "floater #floater +removeFloater";
	const string specialFX = "specialFX +SortingLayerExposed";
	const string potionParticleRetina = "potionParticleRetina +SortingLayerExposed";
	const string coinParticleRetina = "coinParticleRetina +SortingLayerExposed";
	const string specialCardParticle = "specialCardParticle +SortingLayerExposed";
	const string coinParticleMove = "coinParticleMove +coinParticleController";
	const string questBox = "questBox +questBoxController";
	const string pauseMenu = "pauseMenu +pauseController";
	const string playerDeathSkullAnim = "playerDeathSkullAnim +deathSkullScaler";

	// The highlights: the sprite on the root and a particle below it; deckLeft one level deeper.
	const string cardHighlight = @"
cardHighlight #highlight
  particles +SortingLayerExposed +RemoveParticleHighlight";
	const string slotHighlight = @"
slotHighlight #highlight
  particles +SortingLayerExposed +RemoveParticleHighlight";
	const string shopHighlight = @"
shopHighlight #highlight
  particles +SortingLayerExposed +RemoveParticleHighlight";
	const string banderoleHighlight = @"
banderoleHighlight #highlight
  particles +SortingLayerExposed +RemoveParticleHighlight";
	const string deckLeft = @"
deckLeft #highlight
  sprite
    particles +SortingLayerExposed +RemoveParticleHighlight";

	// The result book, as far as the end of a run opens it: this run's row, and the best runs
	// (a resultItem each) in the list's scroll area.
	const string resultMenu = @"
resultMenu +resultController
  playerItem
  ScrollableArea_Vertical
    Content";
	const string gamecenterPopup = "gamecenterPopup +gamecenterPopupController";

	const string BlankGameScene = @"
GameBgTop GameBgBottom GameCloth GameBgTopRetina GameBgBottomRetina GameClothRetina
collectionCardSpecial collectionCardSpecial2 collectionCards
blockFx statusIcon tooltip tutorialBubble playerDeathMask bookShadow resultItem
";
}
