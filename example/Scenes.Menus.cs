// The menu scenes that the main menu opens besides a game: ConstructedScene (five ability cards
// picked for a constructed run), ShopScene (the card collection and its unlock key) and
// QuestScene (the dealer and avatar strips with their quests), and the prefabs their scripts
// load. Each scene has a "UI" for the unlock menu's smoke puffs.
public static partial class Scenes
{
	// the list scrolls sideways; a card dropped on "slot" goes into the first free cardSlot
	const string ConstructedScene = @"
ConstructedScene #scene
  ConstructedController +constructedController +ScreenRaycaster +DragRecognizer +LongPressRecognizer +FingerUpDetector constructedController.content=@Content constructedController.closeButton=@closeButton constructedController.playButton=@playButton constructedController.buttonText=@playButton/text constructedController.cardSlot0=@cardSlot0 constructedController.cardSlot1=@cardSlot1 constructedController.cardSlot2=@cardSlot2 constructedController.cardSlot3=@cardSlot3 constructedController.cardSlot4=@cardSlot4
  Scaler
    Layout
      closeButton #button pos=-520,-80
      ScrollableArea_Horizontal pos=-640,-400 +tk2dUIScrollableArea tk2dUIScrollableArea.scrollAxes=XAxis tk2dUIScrollableArea.contentContainer=@Content
        Content
      slot #slot pos=0,-1500
        cardSlot0 pos=0,0 +constructedSlotController
        cardSlot1 pos=0,-120 +constructedSlotController
        cardSlot2 pos=0,-240 +constructedSlotController
        cardSlot3 pos=0,-360 +constructedSlotController
        cardSlot4 pos=0,-480 +constructedSlotController
      playButton #button pos=0,-2150
        text
    fan pos=480,-200 +rotateFan
  UI +moveUI
";

	const string constructedCard = @"
constructedCard #card +cardData +velocity
";

	// the collection: one card a page, the key drops onto the shown card
	const string ShopScene = @"
ShopScene #scene
  ShopController +shopController +ScreenRaycaster +DragRecognizer +FingerUpDetector shopController.closeButton=@closeButton shopController.key=@key shopController.listMover=@listMover
  Scaler
    TOP
    BOTTOM
    listMover
    unlockArea
      key pos=383,-199 +velocity
        shadow pos=0,-5
    closeButton #button pos=-520,-80
    chain pos=-400,0 +moveChain moveChain.speed=2 moveChain.rotation=3
    sparkle pos=0,-970 +playSparkle
  UI +moveUI
";

	const string collectionItem = @"
collectionItem +collectionItemController
";

	// the dealer shown sits in the middle, the avatar shown at the left; a swipe starts on the
	// strip's touch area
	const string QuestScene = @"
QuestScene #scene
  QuestController +questController +ScreenRaycaster +DragRecognizer questController.closeButton=@closeButton questController.dealerList=@dealerList questController.dealerTouchArea=@dealerTouchArea questController.handL=@handL questController.handR=@handR questController.avatarList=@avatarList questController.avatarTouchArea=@avatarTouchArea
  Scaler
    TOP
    BOTTOM
    Dealer
      dealerList
      ears pos=0,-300 +earsmove
    dealerTouchArea pos=300,-590
    handL #button pos=-520,-590
    handR #button pos=520,-590
    avatarList
    avatarTouchArea pos=0,-1400
    shell pos=-415,-1700 +shakeShell shakeShell.shakeAmount=5 shakeShell.time=0.5
    closeButton #button pos=-520,-80
  UI +moveUI
";

	// the full-game offer that GameScene shows after every fifth game
	const string androidUnlockInfoMenu = @"
androidUnlockInfoMenu +androidUnlockInfoMenuController
";

	const string specialParticle = @"
specialParticle +SortingLayerExposed
";

	// effects that nothing destroys go away by themselves
	const string keyParticleRetina = @"
keyParticleRetina +removeAfterTime removeAfterTime.timeToRemove=2
";
	const string sparkParticleRetina = @"
sparkParticleRetina +removeAfterTime removeAfterTime.timeToRemove=2
";

	const string BlankMenus = @"
constructedCardBg ShopBgTop ShopBgBottom ShopBgTopRetina ShopBgBottomRetina
QuestBgTop QuestBgBottom QuestBgTopRetina QuestBgBottomRetina
dealerItem0 dealerItem1 dealerItem2 avatarItem dealerParticleRetina
";
}
