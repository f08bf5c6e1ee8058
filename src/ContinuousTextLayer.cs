/*
 * Reveals a list of characters one after another. AppendContinuously copies the list, appends the
 * characters to the layer deactivated and stores the interval and callbacks. Each Update activates
 * every character whose time has come, per-character callbacks get their index in the run, and
 * onFinish fires once the last one is shown. Setting isSkip shows all remaining characters in the
 * next Update. Clear drops a run in progress without calling onFinish.
 */
using System;
using System.Collections;//IEnumerator
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScenarioEngine
{
	public class ContinuousTextLayer : TextLayer
	{
		/// <summary>
		/// fearフェードエフェクトアドオン名
		/// </summary>
		public const string FEAR_FADE_EFFECT_ADD_NAME = "_FearFadeChild";

		/// <summary>
		/// Frame on which the run started; Update does nothing on that frame.
		/// </summary>
		private int startFrame;

		private float deltaTime;

		private int previousIndex;

		private float interval;

		private System.Action onFinish;

		private System.Action<Character, int> onAddChara;

		public bool isProcessing { get; private set; }

		/// <summary>
		/// スキップしてます
		/// </summary>
		public bool isSkip { get; set; }

		/// <summary>
		/// Duration of one frame at the target rate, e.g. about 0.0167 s at 60.
		/// </summary>
		private float oneFrameTime
		{
			get
			{
				return 1.0f / Application.targetFrameRate;
			}
		}

		/// <summary>
		/// 演出対象文字リスト
		/// </summary>
		private List<Character> continuousCharacters = new List<Character>();

		protected override void Awake( )
		{
			base.Awake( );
		}

		/// <summary>
		/// レイヤ領域の初期化
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public override void Initialize( int width, int height )
		{
			base.Initialize( width, height );
		}

		/// <summary>
		/// 文字演出を左から開始
		/// カレント文字レイヤーの末尾に(LeftCenter)
		/// </summary>
		/// <param name="characters">File.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="onFinish">On finish.</param>
		public void AppendLeftContinuously( List<Character> characters, float interval, System.Action onFinish )
		{
			this.AppendLeftContinuously( characters, interval, onFinish, null );
		}

		/// <summary>
		/// 文字演出を左から開始
		/// カレント文字レイヤーの末尾に(LeftCenter)
		/// </summary>
		/// <param name="characters">File.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="onFinish">On finish.</param>
		public void AppendLeftContinuously( List<Character> characters, float interval, System.Action onFinish, System.Action<Character, int> onAddChara )
		{
			this.AppendContinuously( characters, interval, onFinish, onAddChara );
		}

		public override void Clear( )
		{
			base.Clear( );
			this.continuousCharacters.Clear( );
			this.onFinish = null;
			this.onAddChara = null;
			this.isProcessing = false;
			this.previousIndex = 0;
			this.deltaTime = 0.0f;
		}

		private void Update( )
		{
			if( this.continuousCharacters.Count == 0 )
			{
				return;
			}

			if( this.startFrame == Time.frameCount )
			{
				return;
			}

			int oldIndex = this.previousIndex;

			// This default is kept when skipping, so everything left is shown at once.
			int newIndex = this.continuousCharacters.Count;

			if( !this.isSkip )
			{
				float frameTime = Time.deltaTime;
				// A frame longer than 1.5 target frames counts as only one, e.g. at 60 fps a 0.05
				// s hitch adds 0.0167 s, so a stall does not reveal a burst of characters.
				if( frameTime >= ( this.oneFrameTime * 1.5f ) )
				{
					frameTime = this.oneFrameTime;
				}

				this.deltaTime += frameTime;

				// e.g. interval 0.05 and 0.12 s elapsed gives index 2, so characters 0 and 1 are
				// due.
				newIndex = ( int )( this.deltaTime / this.interval );
				if( newIndex == oldIndex )
				{
					return;
				}

				if( newIndex > this.continuousCharacters.Count )
				{
					newIndex = this.continuousCharacters.Count;
				}
			}

			// The batch is the characters from oldIndex up to newIndex - 1.
			List<Character> characters = this.continuousCharacters.Skip( oldIndex ).Take( ( newIndex - oldIndex ) ).ToList();

			this.previousIndex = newIndex;

			ApplyTextOutline( characters );

			float sec = 1.0f;

			foreach( Character character in characters )
			{
				character.Activate( );
				character.MarkAsChanged( );

				// With fear fade on, each revealed character gets a clone under the current text
				// layer. The clone slides 20 down and fades out over one second and is then
				// destroyed; marking it isCopyObject keeps Character.Update from shaking it.
				if( StateController.istextFearfade )
				{
					TextLayer textLayer = LayerManager.GetCurrentTextLayer<TextLayer>();
					GameObject newObj = GameObject.Instantiate( character.gameObject );
					newObj.name = character.gameObject.name + FEAR_FADE_EFFECT_ADD_NAME;

					newObj.transform.parent = textLayer.transform;
					newObj.transform.localPosition = character.gameObject.transform.localPosition;
					newObj.transform.localScale = character.gameObject.transform.localScale;

					newObj.GetComponent<Character>( ).isCopyObject = true;

					TweenPosition tp = UITweener.Begin<TweenPosition>( newObj, sec );
					tp.from = newObj.transform.localPosition;
					tp.to = new Vector3( newObj.transform.localPosition.x, newObj.transform.localPosition.y - 20.0f, newObj.transform.localPosition.z );
					tp.ignoreTimeScale = false;

					TweenAlpha ta = UITweener.Begin<TweenAlpha>( newObj, sec );
					ta.from = 1.0f;
					ta.to = 0.0f;
					ta.ignoreTimeScale = false;

					UnityEngine.Object.Destroy( newObj, sec );
				}

			}//foreach


			//ギャラリーで演出文字表示する場合には縁取りを再度オフにする
			if( this.IsDisableOutLine )
			{
				// Removes outlines from the whole run again after ApplyTextOutline.
				foreach( Character ch in this.continuousCharacters )
				{
					ch.uiLabel.effectStyle = UILabel.Effect.None;
				}
			}

			if( this.onAddChara != null )
			{
				// Indexes count from the start of the run, not from the start of this batch.
				int charIndex = oldIndex;
				foreach( Character ch in characters )
				{
					this.onAddChara( ch, charIndex );
					charIndex++;
				}
			}

			// State is reset before onFinish is called.
			if( this.continuousCharacters.Count == newIndex )
			{
				this.isProcessing = false;
				this.isSkip = false;
				this.previousIndex = 0;
				this.continuousCharacters.Clear( );
				if( this.onFinish != null )
				{
					this.onFinish( );
				}
				this.onFinish = null;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="characters">Characters.</param>
		/// <param name="interval">Interval.</param>
		/// <param name="onFinish">On finish.</param>
		/// <param name="onAddChara">OnAdd chara.</param>
		private void AppendContinuously( List<Character> characters, float interval, System.Action onFinish, System.Action<Character, int> onAddChara )
		{
			// An empty list, or a request made while a run is in progress, calls onFinish at once
			// and appends nothing.
			if( characters.Count == 0 || this.isProcessing )
			{
				if( onFinish != null )
				{
					onFinish( );
				}
				return;
			}

			this.interval = interval;
			this.isProcessing = true;

			// The list passed in is copied, so clearing the run leaves the caller's list as it is.
			this.continuousCharacters = new List<Character>( characters );
			this.deltaTime = 0;
			this.startFrame = Time.frameCount;
			this.previousIndex = 0;

			this.onFinish = onFinish;
			this.onAddChara = onAddChara;

			foreach( Character ch in this.continuousCharacters )
			{
				// Characters are hidden before being appended, so none shows until Update reveals
				// it.
				ch.Deactivate( );
			}

			this.AppendLeft( this.continuousCharacters );
		}
	}//class ContinuousTextLayer
}//namespace ScenarioEngine
