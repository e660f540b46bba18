/*
 * At start, attaches a paint particle effect colored by the tile's Sticky, Bouncy or Speedy tag.
 * AnimateBounce places a copy of the tile sprite one sorting order above the tile. It then yoyos
 * the copy's scale toward 1.3, four loops of 0.1 s each, and destroys the copy on completion.
 * While a tween is still alive, further calls are ignored.
 */
using UnityEngine;
using Holoville.HOTween;


/// <summary>
/// Management des sprites/particules an cas de touchee d'un bloc peinture
/// </summary>
public class TilePaint : MonoBehaviour
{
	void Start()
	{
		ParticleSystem fx = Instantiate(GameManager.Instance.gameData.PrefabPaintTile_FX).GetComponent<ParticleSystem>();
		fx.transform.parent = transform;
		// Uses the prefab's own position as the effect's local offset from the tile.
		fx.transform.localPosition = GameManager.Instance.gameData.PrefabPaintTile_FX.transform.position;

		if(tag == "Sticky")
			fx.startColor = GameManager.Instance.gameData.GetPaintColor(PaintType.StickyPaint);
		else if(tag == "Bouncy")
			fx.startColor = GameManager.Instance.gameData.GetPaintColor(PaintType.BouncyPaint);
		else if(tag == "Speedy")
			fx.startColor = GameManager.Instance.gameData.GetPaintColor(PaintType.SpeedyPaint);
	}

	Tweener animTweener;
	SpriteRenderer animSprite;
	public void AnimateBounce()
	{
		if(animTweener != null && !animTweener.destroyed)
			return;

		animSprite = new GameObject(name+"_bounceAnim").AddComponent<SpriteRenderer>();
		animSprite.sprite = GetComponent<SpriteRenderer>().sprite;
		animSprite.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
		animSprite.transform.parent = transform;
		animSprite.transform.localPosition = Vector3.zero;

		TweenParms parms = new TweenParms();
		parms.Prop("localScale", new Vector3(1.3f,1.3f,1.3f));
		parms.UpdateType(UpdateType.Update);
		parms.OnComplete(gameObject, "DestroySpriteAnim");
		animTweener = HOTween.To(animSprite.transform, 0.1f, parms);
		animTweener.autoKillOnComplete = true;
		animTweener.loopType = LoopType.Yoyo;
		animTweener.easeType = EaseType.EaseInOutSine;
		// Four yoyo loops of 0.1 s make the pulse last about 0.4 s and end back at the starting
		// scale.
		animTweener.loops = 4;
		animTweener.Restart();
	}

	void DestroySpriteAnim()
	{
		Destroy(animSprite.gameObject);
	}
}
