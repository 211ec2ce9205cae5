/*
 * Flies a heart from its spawn point to the textDeck object, growing from zero scale on the way,
 * then shrinks, fades and destroys itself. Its heartIcon child sways sideways during the flight
 * over the same duration.
 */
using UnityEngine;
using System.Collections;

public class heartParticleController : MonoBehaviour
{

    #region VARIABLES

    public string obj;

    #endregion

    #region INIT

    void Awake()
    {
        // The heart starts invisible at zero scale, and CoMoveToTarget grows it to full size.
        gameObject.transform.localScale = new Vector3(0, 0, 0);
    }

    #endregion

    #region MOVE

    public void StartMove()
    {
        StartCoroutine(CoMoveToTarget());
    }

    IEnumerator CoMoveToTarget()
    {
        // One duration between 0.9 and 1.5 s is handed to the child before its StartMove, so the
        // sway ends together with the flight.
        float time = Random.Range(0.9f, 1.5f);

        var particle = gameObject.transform.FindChild("heartIcon").GetComponent<moveHeartParticle>();
        particle.time = time;
        particle.StartMove();

        iTween.ScaleTo(gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", Random.Range(1.0f, 1.5f)));
        yield return new WaitForSeconds(Random.Range(0.0f, 0.2f));

        // The target is read in world space ("islocal" false) at the moment of the call and offset
        // by (+12, +11); if no textDeck object exists, GameObject.Find returns null and this line
        // throws.
        iTween.MoveTo(gameObject, iTween.Hash("x", GameObject.Find("textDeck").transform.position.x + 12, "y", GameObject.Find("textDeck").transform.position.y + 11, "z", GameObject.Find("textDeck").transform.position.z, "islocal", false, "easeType", iTween.EaseType.easeInOutQuad, "time", time));

        yield return new WaitForSeconds(time);

        iTween.ScaleTo(gameObject, iTween.Hash("x", 0.6f, "y", 0.6f, "z", 0.6f, "islocal", true, "easeType", iTween.EaseType.easeOutQuad, "time", 0.3f));

        var sprite = gameObject.transform.FindChild("heartIcon").GetComponent<tk2dSprite>();
        // Only the child sprite's alpha is tweened to zero, and the 0.3 s wait that follows
        // matches it before the destroy.
        Holoville.HOTween.HOTween.To(sprite, 0.3f, new Holoville.HOTween.TweenParms().Prop("color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0)));

        yield return new WaitForSeconds(0.3f);

        Object.Destroy(gameObject);
    }
    #endregion
}
