// Replacement for HOTween's visual editor: the HOTweenComponent script and the tween data types of HOTweenManager.
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

/// <summary>Tweens described as data; builds its generatedTweeners at Start (or when first read) and stays on its object.</summary>
public class HOTweenComponent : MonoBehaviour
{
	public List<HOTweenManager.HOTweenData> tweenDatas = new List<HOTweenManager.HOTweenData>();

	[NonSerialized] List<Tweener> generated;
	/// <summary>One tweener per tweenDatas entry, in order.</summary>
	public List<Tweener> generatedTweeners { get { Generate(); return generated; } }

	void Start() { Generate(); }

	void Generate()
	{
		if (generated != null) return;
		generated = new List<Tweener>();
		foreach (HOTweenManager.HOTweenData data in tweenDatas)
		{
			TweenParms parms = new TweenParms().Delay(data.delay).TimeScale(data.timeScale).Loops(data.loops, data.loopType)
				.UpdateType(data.updateType).Ease(data.easeType).AutoKill(data.autoKill);
			foreach (HOTweenManager.HOPropData prop in data.propDatas) parms.Prop(prop.propName, prop.endValVector3, prop.isRelative);
			Tweener t = HOTween.To(data.target ? (object)data.target : transform, data.duration, parms);
			if (!data.autoPlay) t.Pause();
			generated.Add(t);
		}
	}
}

/// <summary>Holder of the visual editor's data types.</summary>
public static class HOTweenManager
{
	[Serializable]
	public class HOTweenData
	{
		/// <summary>What to tween; null means the component's own transform.</summary>
		public UnityEngine.Object target;
		public float duration = 1f, delay, timeScale = 1f;
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public UpdateType updateType = UpdateType.Update;
		public EaseType easeType = EaseType.EaseOutQuad;
		public bool autoPlay = true;
		/// <summary>Off by default: src/ replays, rewinds and GoTo's these tweeners after they end.</summary>
		public bool autoKill;
		public List<HOPropData> propDatas = new List<HOPropData>();
	}

	[Serializable]
	public class HOPropData
	{
		public string propName;
		/// <summary>End value of a Vector3 (or Vector2, or Quaternion as euler angles) property.</summary>
		public Vector3 endValVector3;
		/// <summary>On by default: src/ reads endValVector3 as the offset the tween moves by.</summary>
		public bool isRelative = true;
	}
}
