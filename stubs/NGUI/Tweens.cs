// A stand-in for the NGUI tweens, not NGUI itself: a tween advances by each frame's delta time after
// its delay, over its duration, shaped by its curve; then it disables itself and calls onFinished.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
	}

	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public Style style = Style.Once;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float elapsed;

	protected abstract void SetStartToCurrentValue();

	protected abstract void OnUpdate(float factor);

	private void Update()
	{
		this.elapsed += Time.deltaTime;
		if (this.elapsed < this.delay) {
			return;
		}
		float factor = this.duration > 0f ? Math.Min((this.elapsed - this.delay) / this.duration, 1f) : 1f;
		this.OnUpdate(this.animationCurve != null ? this.animationCurve.Evaluate(factor) : factor);
		if (factor >= 1f) {
			this.enabled = false;
			foreach (EventDelegate finished in this.onFinished.ToArray()) {
				finished.Execute();
			}
		}
	}

	public void ResetToBeginning()
	{
		this.elapsed = 0f;
	}

	public void PlayForward()
	{
		this.enabled = true;
	}

	/// <summary>
	/// Gets or adds T on go and starts it from the current value.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) {
			tween = go.AddComponent<T>();
		}
		tween.duration = duration;
		tween.SetStartToCurrentValue();
		tween.ResetToBeginning();
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void SetStartToCurrentValue()
	{
		this.from = this.transform.localPosition;
	}

	protected override void OnUpdate(float factor)
	{
		this.transform.localPosition = Vector3.Lerp(this.from, this.to, factor);
	}
}

/// <summary>
/// Fades the first widget of this object or its children.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private UIWidget widget
	{
		get { return this.GetComponentsInChildren<UIWidget>().FirstOrDefault(); }
	}

	protected override void SetStartToCurrentValue()
	{
		this.from = this.widget.alpha;
	}

	protected override void OnUpdate(float factor)
	{
		this.widget.alpha = this.from + (this.to - this.from) * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void SetStartToCurrentValue()
	{
		this.from = this.transform.localScale;
	}

	protected override void OnUpdate(float factor)
	{
		this.transform.localScale = Vector3.Lerp(this.from, this.to, factor);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = UITweener.Begin<TweenScale>(go, duration);
		tween.to = scale;
		return tween;
	}
}

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;

	public EventDelegate(Callback call)
	{
		this.callback = call;
	}

	/// <summary>
	/// Makes callback the list's only delegate.
	/// </summary>
	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public void Execute()
	{
		this.callback();
	}
}
