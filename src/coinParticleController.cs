using UnityEngine;
using System.Collections;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One flying coin of gameController.CreateMovingCoinFloater (pooled "coinParticleMove"): it flies
/// into the hero card's gold number and pays its one gold point there. These coins are the only
/// way gold is earned during a run.
/// </summary>
public class coinParticleController : MonoBehaviour
{

    #region VARIABLES

    // Where the coin comes from ("leftHand", "rightHand", "equip", "playerCard" or "shop");
    // CreateMovingCoinFloater already starts it there.
    public string obj;

    #endregion

    #region MOVE

    public void StartMove()
    {
        StartCoroutine(CoMoveToTarget());
    }

    IEnumerator CoMoveToTarget()
    {
        gameController GC = GameObject.Find("GameController").GetComponent<gameController>();

        // A pooled coin may come back faded from its last flight.
        var sprite = gameObject.GetComponent<tk2dSprite>();
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);

        // Every coin lands within 0.4 s: the win check reads the gold 0.5 s after the last payout
        // (CoCheckIfRoomIsComplete), so no coin may still be on its way then.
        float time = Random.Range(0.25f, 0.3f);
        yield return new WaitForSeconds(Random.Range(0.0f, 0.1f));

        // The target is the gold number on the hero card, in world space.
        Vector3 target = GC.textPlayerGold.transform.position;
        iTween.MoveTo(gameObject, iTween.Hash("x", target.x, "y", target.y, "islocal", false, "easeType", iTween.EaseType.easeInOutQuad, "time", time));

        yield return new WaitForSeconds(time);

        GC.gold += 1;
        GC.UpdateMainDisplay();
        // The run's save (CoCheckIfRoomIsComplete) was written before the coins landed: it gets the gold too.
        if (ObscuredPrefs.GetBool("gameStateSaved" + ObscuredPrefs.GetString("gameMode"))) {GC.SendMessage("SaveGameState");}

        Holoville.HOTween.HOTween.To(sprite, 0.1f, new Holoville.HOTween.TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0)));

        yield return new WaitForSeconds(0.1f);

        PoolManager.Pools["Pool"].Despawn(gameObject.transform, GC.scalerObj.transform);
    }
    #endregion
}
