/*
 * Drives a layer's movement and fading with NGUI tweens fetched through getComponent and cached on
 * first use. Move and Fade set the start value at once, configure the tween, restart it from the
 * beginning and optionally install a completion callback; the shorter overloads start from the
 * current position or alpha.
 */
using UnityEngine;
using System;

namespace ScenarioEngine
{
	public class LayerAnimator : BaseComponent
	{
		protected TweenPosition	_tp = null;
		protected TweenAlpha	_ta = null;
		protected UIWidget		_widget = null;

		public
		LayerAnimator()
		{
		}
		
		/// tp ///
		public
		TweenPosition
		tp {
			get {
				// First access makes the tween follow the game time scale, sit still at vec3 and
				// stay disabled until Move plays it.
				if (_tp == null) {
					_tp = this.getComponent<TweenPosition>();
					_tp.ignoreTimeScale = false;
					_tp.from = vec3;
					_tp.to = vec3;
					_tp.enabled = false;
				}
				
				return _tp;
			}
		}
		
		/// widget ///
		public
		UIWidget
		widget {
			get {
				if (_widget == null) {
					_widget = this.getComponent<UIWidget>();
				}
				
				return _widget;
			}
		}
		
		/// alpha ///
		public
		float
		alpha {
			set {
				widget.alpha = value;
			}
			get {
				return widget.alpha;
			}
		}

		/// ta ///
		public
		TweenAlpha
		ta {
			get {
				if (_ta == null) {
					_ta = this.getComponent<TweenAlpha>();
					_ta.ignoreTimeScale = false;
					// Starts idle at the widget's current alpha.
					_ta.from = _ta.to = widget.alpha;
					_ta.enabled = false;
				}
				
				return _ta;
			}
		}

		public
		void
		Move(Vector2 from, Vector2 to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			vec2 = from;
			tp.from = from;
			tp.to = to;
			tp.duration = duration;
			tp.delay = delay;
			tp.animationCurve = curve;
			tp.ResetToBeginning();
			tp.PlayForward();
			if (callback != null) {
				// EventDelegate.Set replaces whatever delegates onFinished held, so only the
				// latest callback fires.
				EventDelegate.Set(tp.onFinished, LambdaCallback.Create(this.gameObject, callback, true).Exec);
			}
		}

		public
		void
		Move(Vector2 to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			Move(vec2, to, duration, delay, curve, callback);
		}

		public
		void
		Fade(float from, float to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			alpha = from;
			ta.from = from;
			ta.to = to;
			ta.duration = duration;
			ta.delay = delay;
			ta.animationCurve = curve;
			ta.ResetToBeginning();
			ta.PlayForward();
			if (callback != null) {
				EventDelegate.Set(ta.onFinished, LambdaCallback.Create(this.gameObject, callback, true).Exec);
			}
		}

		public
		void
		Fade(float to, float duration, float delay, AnimationCurve curve, Action callback)
		{
			Fade(alpha, to, duration, delay, curve, callback);
		}
	}
}
