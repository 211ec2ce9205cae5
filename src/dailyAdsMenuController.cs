/*
 * Runs a panel that offers a daily deck for watching a Chartboost rewarded video. Awake wires the
 * close and OK buttons, localizes the texts and starts a drop-in animation with smoke puffs. OK
 * calls Watch, which subscribes to the video's failure and completion events and shows the video.
 * Failure turns the panel into an error notice, while completion stores deckString and daily mode
 * in ObscuredPrefs and loads GameScene. Close slides the panel away, tells the
 * dailyDungeonController to hide its overlay, re-enables tagged buttons and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class dailyAdsMenuController : MonoBehaviour {

    public tk2dUIItem closeBtn;
    public tk2dUIItem okBtn;
    public tk2dTextMesh descText;
    public tk2dTextMesh buttonText;

    public string deckString;

    void Awake()
    {
        closeBtn.sendMessageTarget = this.gameObject;
        closeBtn.SendMessageOnClickMethodName = "Close";

        okBtn.sendMessageTarget = this.gameObject;
        okBtn.SendMessageOnClickMethodName = "Watch";

        descText.text = LanguageManager.GetText("dailyAds.desc");
        descText.Commit();
        buttonText.text = LanguageManager.GetText("dailyAds.button");
        buttonText.Commit();

        StartCoroutine(CoDisplay());
    }

    IEnumerator CoDisplay() {
        GameObject.Find("Sound").GetComponent<audioController>().PlaySound("menuAppear");
        

        // Taller screens get a larger reference height. A 1080x1920 screen (ratio about 1.78) uses
        // 2272, so the panel lands at y -1136. A 768x1024 screen (ratio 1.33) uses 1920 and lands
        // at -960.
        float ratio = (float)Screen.height / (float)Screen.width;
        float maxHeight = 2272;
        if (ratio <= 1.5f) {
            maxHeight = 1920;
        }
        float yPos = -(maxHeight / 2);

        iTween.MoveTo(this.gameObject, iTween.Hash("x", 0, "y", yPos, "isLocal", true, "easeType", iTween.EaseType.easeOutBounce, "time", 1f));
        yield return new WaitForSeconds(0.4f);

        // Two puffs appear 0.4 seconds apart, one near x -300 and one near x 300. Each is shifted
        // by a random whole number from -200 to 199.
        for (int i = 0; i < 2; i++) {
            GameObject smokePuff = Instantiate(Resources.Load("smokePuffFx")) as GameObject;
            smokePuff.transform.parent = GameObject.Find("UI").transform;
            float x = -300;
            if (i == 1) {
                x = 300;
            }
            smokePuff.transform.localPosition = new Vector3(x + UnityEngine.Random.Range(-200, 200), yPos, 1);
            smokePuff.transform.localScale = new Vector3(1f, 1f, 1f);
            smokePuff.GetComponent<SortingLayerExposed>().order = 95;
            smokePuff.GetComponent<SortingLayerExposed>().UpdateOrder();
            yield return new WaitForSeconds(0.4f);
        }
        yield return null;
    }

    void Watch() {
        print("watch");
        // Handlers are added per tap, replacing those of an earlier tap, and removed in both
        // outcomes or when the panel is destroyed, so repeat taps do not stack rewards.
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.showRewardedVideo(CBLocation.Default);
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Debug.Log(string.Format("didFailRewardedVideo", location, error));

        closeBtn.gameObject.SetActive(false);

        descText.text = LanguageManager.GetText("dailyAds.error");
        descText.Commit();
        buttonText.text = LanguageManager.GetText("dailyAds.errorbutton");
        buttonText.Commit();

        // After this rerouting, a second tap on OK closes the panel instead of retrying the video,
        // and with close hidden it is the only way out.
        okBtn.SendMessageOnClickMethodName = "Close";
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        
        Debug.Log(string.Format("didCompleteRewardedVideo", location, reward));

        // These values are saved and flushed before the scene load is requested.
        ObscuredPrefs.SetString("dailyDeck", deckString);
        ObscuredPrefs.SetString("gameMode", "daily");
        ObscuredPrefs.SetBool("hasDoneDailyDeck", true);
        ObscuredPrefs.Save();

        StartCoroutine(CoLoadSceneGame("GameScene"));
    }

    IEnumerator CoLoadSceneGame(string scene) {
        // Colliders on every object tagged "button" are turned off, so no other menu can be tapped
        // while the scene loads.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = false;
        }
        ObscuredPrefs.SetString("levelToLoad", scene);
        ObscuredPrefs.Save();
        GameObject.Find("MainController").GetComponent<mainController>().LoadLevel(scene);
        yield return null;
    }
    public void Close() {
        print("close");
        StartCoroutine(CoClose());
        StartCoroutine(GameObject.Find("StartController").GetComponent<dailyDungeonController>().HideOverlay());
        
    }

    IEnumerator CoClose() {
        iTween.MoveTo(this.gameObject, iTween.Hash("y", 1900, "x", 0, "isLocal", true, "easeType", iTween.EaseType.easeInBack, "time", 0.7f));
        // The 0.75-second wait outlasts the 0.7-second slide, so buttons come back and the panel
        // is destroyed only after the slide ends.
        yield return new WaitForSeconds(0.75f);
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject button in buttons) {
            button.GetComponent<BoxCollider>().enabled = true;
        }
        Destroy(this.gameObject);
    }

    void OnDestroy() {
        // Without this, a video that finishes after the panel is gone would call handlers on a
        // destroyed component.
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
    }
}
