/*
 * Shows one character as a pooled layer made of a UILabel plus a background sprite and an
 * underline sprite, each on its own child layer. Create takes a Character from the static unused
 * pool or builds one with _Create, moves it to the used pool and lays it out with Initialize.
 * Release resets it and moves it back. Reserve fills the pool ahead of time under a parent layer
 * placed at y -2000. SetupProportionalFont and SetupKerning re-lay out an already initialized
 * character from per-glyph width, offset and pair kerning data. A single shared font map label is
 * kept off screen by CreateFontmap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScenarioEngine
{
	/// <summary>
	/// 文字レイヤー
	/// </summary>
	public class Character : Layer
	{
		/// <summary>
		/// デフォルトのアンダーラインの高さ
		/// 厳密にはスクリプトで指定されたデフォルトの大きさのことではない
		/// </summary>
		public const int DEFAULT_UNDERLINE_WIDTH = 2;

		/// <summary>
		/// アンダーラインの上下、右左の余り部分のピクセル
		/// </summary>
		public const int PADDING = 2;

		//プール
		private static Layer poolOfCharacter;

		//TrueTypeフォント。
		public Font font;

		//コピーオブジェクトかどうか。（セーブラベルに使っていたやつを消す為に必要
		public bool isCopyObject;

		//各エリアパス
		private Layer labelLayer;
		/// <summary>
		/// Parent of backgroundSprite; it stays deactivated until a background colour is assigned.
		/// </summary>
		private Layer backgroundLayer;
		private Layer underlineLayer;

		// 使用中のプール
		private static LinkedList<Character> usedPool = new LinkedList<Character>( );

		// 空きプール
		private static LinkedList<Character> unusedPool = new LinkedList<Character>( );

		/// <summary>
		/// デフォルトの背景の色
		/// 深い意味はなく透明だと見づらいのでアルファを0にしているだけ
		/// </summary>
		public static readonly Color DEFAULT_BACKGROUND = new Color( 1f, 1f, 1f, 0f );

		/// <summary>
		/// デフォルトのアンダーラインの色
		/// 深い意味はなく透明だと見づらいのでアルファを0にしているだけ
		/// </summary>
		public static readonly Color DEFAULT_UNDERLINE = new Color( 1f, 1f, 1f, 0f );

		/// <summary>
		/// UIFont
		/// </summary>
		public static UIFont FontImage = null;

		/// <summary>
		/// フォントマップ
		/// </summary>
		private static Character fontmap = null;

		/// <summary>
		/// 半角文字列
		/// </summary>
		public static string alphanumeric { get; set; }

		/// <summary>
		/// 半角文字の設定
		/// </summary>
		public static bool isAlphanumericHalf { get; set; }

		/// <summary>
		/// Factor applied to cellWidth in Initialize when isAlphanumericHalf is set and the
		/// character occurs in alphanumeric, e.g. 0.5 turns a 24 px cell into 12 px.
		/// </summary>
		public static float isAlphanumericHalfSize { get; set; }

		/// <summary>
		/// 文字
		/// </summary>
		public string chara
		{
			get
			{
				return this.uiLabel.text;
			}
			set
			{
				// A longer string is only logged and is still assigned, whereas Initialize throws
				// for any length other than 1.
				if( value.Length > 1 )
				{
					Debugger.Error( "chara length is must 1" );
				}
				this.uiLabel.text = value;
			}
		}

		/// <summary>
		/// 文字サイズ
		/// </summary>
		public int size { get; private set; }

		/// <summary>
		/// 1文字のセルの幅
		/// </summary>
		public float cellWidth { get; private set; }

		/// <summary>
		/// 1文字のセルの高さ
		/// </summary>
		public float cellHeight { get; private set; }

		/// <summary>
		/// この文字の描画に必要な幅
		/// 発話されているプロポーショナルフォント幅を含む
		/// </summary>
		public float proportionalWidth { get; private set; }

		/// <summary>
		/// プロポーショナルフォントの欠け補正で入る間隔
		/// </summary>
		public float kerningWidth { get; private set; }

		/// <summary>
		/// フォントスタイルがboldかどうか
		/// </summary>
		public bool isBold { get; private set; }

		/// <summary>
		/// フォントの色
		/// </summary>
		public Color color
		{
			get
			{
				return this.uiLabel.color;
			}
			set
			{
				this.uiLabel.color = value;
			}
		}

		public override float alpha
		{
			get
			{
				// Before _Create has attached the label, reading gives 0 and writing does nothing.
				if( this.uiLabel != null )
					return this.uiLabel.alpha;
				return 0.0f;
			}

			set
			{
				if( this.uiLabel == null )
					return;
				this.uiLabel.alpha = value;
			}
		}

		public override int depth
		{
			get
			{
				return this.uiLabel.depth;
			}
			set
			{
				//文字のデプスを0とすると、アンダーラインは手前でバックグラウンドは背面になる
				//文字だけデプスを1以上にしてアンダーラインとかポケットに放り込むと出力される文がこの世から消去される
				//文字のデプスが理由で消去されるわけではないと言うことだがこれについてはようわからん
				this.uiLabel.depth = value;
				// The sprites sit below the label in draw order, e.g. depth 10 gives underline 9
				// and background 8; Release's depth 0 puts them at -1 and -2.
				this.underlineSprite.depth = value - 1;
				this.backgroundSprite.depth = value - 2;
			}
		}

		/// <summary>
		/// 背景色
		/// </summary>
		public Color background
		{
			get
			{
				return this.backgroundSprite.color;
			}
			set
			{
				// Assigning a colour switches the layer on, which is why Release deactivates both
				// sprite layers only after writing the default colours.
				this.backgroundLayer.Activate( );//アクティベート状態の時、ほかのどのモジュールからも影響を受けないように
				this.backgroundSprite.color = value;
			}
		}

		/// <summary>
		/// アンダーライン色
		/// </summary>
		public Color underline
		{
			get
			{
				return this.underlineSprite.color;
			}
			set
			{
				this.underlineLayer.Activate( );
				this.underlineSprite.color = value;
			}
		}

		/// <summary>
		/// アンダーラインの幅
		/// </summary>
		public int underlineWidth
		{
			get
			{
				return this.underlineSprite.height;
			}
			set
			{
				this.underlineLayer.Activate( );

				//変化する変化分を割り、文字のほうへ
				int diff = value - this.underlineSprite.height;
				// The layer moves by half the height change, e.g. going from 2 to 6 raises y by 2.
				this.underlineSprite.height = value;
				this.underlineLayer.y += diff / 2f;
			}
		}

		/// <summary>
		/// 基本位置X軸
		/// </summary>
		public float initBaseX { get; set; }

		/// <summary>
		/// 基本位置Y軸
		/// </summary>
		public float initBaseY { get; set; }

		/// <summary>
		/// UILabel
		/// </summary>
		public UILabel uiLabel
		{
			get;
			private set;
		}

		public UISprite backgroundSprite
		{
			get;
			private set;
		}

		public UISprite underlineSprite
		{
			get;
			private set;
		}

		/// <summary>
		/// フォントマップ破棄
		/// </summary>
		private static void FontmapDestroy( )
		{
			// Only the static reference is cleared, so the next CreateFontmap builds a fresh
			// label.
			Character.fontmap = null;
		}

		/// <summary>
		/// シナリオエンジンから呼ばれるデストロイ。
		/// </summary>
		/// <returns></returns>
		public static ScenarioEngine.OnDestroyDelegate GetScenarioEngineDestroyDelegate( )
		{
			// Handed to the engine so that its destroy step resets the font map reference.
			return Character.FontmapDestroy;
		}

		/// <summary>
		/// フォントマップ作って
		/// </summary>
		/// <param name="fontsize">Fontsize.</param>
		/// <param name="characters">Characters.</param>
		public static void CreateFontmap( int fontsize, string characters )
		{
			// The font map is created only once and later calls just change its size and text. If
			// there is no root layer yet, nothing is created.
			if( Character.fontmap == null )
			{
				Layer root = LayerManager.GetRootLayer( );
				if( root == null )
				{
					return;
				}
				Character.fontmap = _Create( );

				Layer fontmapLayer = Layer.CreateLayer<Layer>( "FontMap" );
				root.AddChild( fontmapLayer );
				// Same off-screen placement the pool layer uses, so the label can be laid out
				// without being seen.
				fontmapLayer.y = -2000;
				fontmapLayer.AddChild( Character.fontmap );
			}
			// These settings are reapplied on every call; ResizeFreely lets the label grow to fit
			// the whole character string.
			Character.fontmap.uiLabel.pivot = UIWidget.Pivot.TopLeft;
			Character.fontmap.uiLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			Character.fontmap.size = fontsize;
			Character.fontmap.uiLabel.fontSize = fontsize;
			Character.fontmap.uiLabel.text = characters;
		}

		/// <summary>
		/// num is the total wanted across both pools, e.g. 30 with 10 used and 5 unused creates 15;
		/// if enough exist already, or there is no root layer, nothing is built.
		/// </summary>
		public static void Reserve( int num )
		{
			num -= usedPool.Count + unusedPool.Count;
			if( num < 0 )
			{
				return;
			}

			Layer root = LayerManager.GetRootLayer( );
			if( root == null )
			{
				return;
			}

			if( Character.poolOfCharacter == null )
			{
				Character.poolOfCharacter = Layer.CreateLayer<Layer>( "PoolOfCharacter" );
				root.AddChild( Character.poolOfCharacter );//キャラクタプールにレイヤーを乗せて（重ね合わせのためかもしれない）
				Character.poolOfCharacter.y = -2000;//UI表示領域の外に照合にたいするy軸をまたしても移動する。
			}

			for( int i = 0; i < num; i++ )
			{
				Character ch = Character._Create();
				// Releasing right away puts the new character into unusedPool and under the pool
				// layer.
				ch.Release();
			}
		}

		/// <summary>
		/// 文字レイヤー生成
		/// </summary>
		/// <param name="chara"></param>
		/// <param name="size"></param>
		/// <param name="cellWidth"></param>
		/// <param name="cellHeight"></param>
		/// <param name="isBold"></param>
		/// <param name="color"></param>
		/// <returns></returns>
		public static Character Create( string chara, int size, float cellWidth, float cellHeight, bool isBold, Color color )
		{
			Character ch = null;
			// The first unused character is reused; a new one is built only when the pool is
			// empty.
			if( Character.unusedPool.Count > 0 )
			{
				ch = Character.unusedPool.First.Value;
				Character.unusedPool.RemoveFirst( );
			}
			if( ch == null )
			{
				ch = Character._Create( );
			}
			// The character is listed as used before Initialize runs, so it is already in usedPool
			// if Initialize throws.
			Character.usedPool.AddLast( ch );

			ch.Initialize( chara, size, cellWidth, cellHeight, isBold, color );

			return ch;
		}

		/// <summary>
		/// ラベルのアクティベート。
		/// </summary>
		public void LabelActivate( )
		{
			this.labelLayer.Activate( );
		}

		/// <summary>
		/// Refreshes all three widgets; ContinuousTextLayer calls this right after reactivating a
		/// character.
		/// </summary>
		public void MarkAsChanged( )
		{
			this.uiLabel.MarkAsChanged( );
			this.backgroundSprite.MarkAsChanged( );
			this.underlineSprite.MarkAsChanged( );
		}

		/// <summary>
		/// プールの解放
		/// </summary>
		public static void Terminate( )
		{
			// Only the lists and the pool parent are dropped; characters currently parented
			// elsewhere are not destroyed here.
			Character.usedPool.Clear( );
			Character.unusedPool.Clear( );
			if( Character.poolOfCharacter != null )
			{
				GameObject.Destroy( Character.poolOfCharacter.gameObject );
				Character.poolOfCharacter = null;
			}
		}

		/// <summary>
		/// 解放
		/// </summary>
		public virtual void Release( )
		{
			// Resetting depth, underline width and colours activates the sprite layers, so the
			// deactivation steps must stay after them.
			this.x = this.y = this.z = 0;
			this.depth = 0;
			this.underlineWidth = Character.DEFAULT_UNDERLINE_WIDTH;
			this.background = Character.DEFAULT_BACKGROUND;
			this.underline = Character.DEFAULT_UNDERLINE;
			this.backgroundLayer.Deactivate( );
			this.underlineLayer.Deactivate( );
			// Undoes the scaling applied by SetupProportionalFont and SetupKerning.
			this.backgroundSprite.transform.localScale = this.underlineSprite.transform.localScale = Vector3.one;

			Character.usedPool.Remove( this );
			Character.unusedPool.AddLast( this );

			// Without a pool layer the released character keeps its current parent.
			if( Character.poolOfCharacter != null )
			{
				Character.poolOfCharacter.AddChild( this );
			}
		}

		public void StartAnimation( )
		{
		}

		public void StopAnimation( )
		{
		}

		/// <summary>
		/// 文字レイヤー生成
		/// </summary>
		private static Character _Create( )
		{
			// Builds the character layer and its label, background and underline child layers,
			// each with one NGUI widget.
			Character ch = Layer.CreateLayer<Character>( "Character" );

			ch.labelLayer = Layer.CreateLayer<Layer>( "label" );
			ch.uiLabel = ch.labelLayer.gameObject.AddComponent<UILabel>();
			ch.uiLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			ch.uiLabel.trueTypeFont = Setting.text.dynamicFont;
			ch.AddChild( ch.labelLayer );

			ch.backgroundLayer = Layer.CreateLayer<Layer>( "background" );
			ch.backgroundSprite = ch.backgroundLayer.gameObject.AddComponent<UISprite>();
			ch.AddChild( ch.backgroundLayer );
			// Both sprites use a plain white atlas so their colour comes only from the colour
			// property.
			Utility.AddWhiteAtlas( ch.backgroundSprite );

			ch.underlineLayer = Layer.CreateLayer<Layer>( "underline" );
			ch.underlineSprite = ch.underlineLayer.gameObject.AddComponent<UISprite>();
			ch.AddChild( ch.underlineLayer );
			Utility.AddWhiteAtlas( ch.underlineSprite );

			// Sprites start hidden; the background and underline setters switch them on.
			ch.backgroundLayer.Deactivate( );
			ch.underlineLayer.Deactivate( );

			// Until Reserve has made the pool layer, a new character is left without a parent
			// here.
			if( Character.poolOfCharacter != null )
			{
				Character.poolOfCharacter.AddChild( ch );
			}

			return ch;
		}

		/// <summary>
		/// 文字レイヤー初期化
		/// </summary>
		/// <param name="chara"></param>
		/// <param name="size"></param>
		/// <param name="cellWidth"></param>
		/// <param name="cellHeight"></param>
		/// <param name="isBold"></param>
		/// <param name="color"></param>
		private void Initialize( string chara, int size, float cellWidth, float cellHeight, bool isBold, Color color )
		{

			// Layout assumes exactly one character; the exception leaves the character in
			// usedPool.
			if( chara.Length != 1 )
				throw new ScenarioEngineException( "chara length is must 1" );

			//アルファニューメリックフラグ
			if( isAlphanumericHalf && Character.alphanumeric.Contains( chara ) )
				cellWidth *= isAlphanumericHalfSize;

			//ラベルのフラグフラグ
			//プロポーショナルの場合複数文字に適用されることもあり
			this.uiLabel.fontSize = size;
			if( isBold )
				this.uiLabel.fontStyle = FontStyle.Bold;
			else
				this.uiLabel.fontStyle = FontStyle.Normal;

			this.uiLabel.text = chara;
			// The label is centred in its cell, e.g. a 24 px cell puts it at x 12.
			this.labelLayer.x = cellWidth / 2;
			this.labelLayer.y = 0f;

			// The background extends PADDING past the label on each side, e.g. a 20x24 label gives
			// a 24x28 sprite.
			this.backgroundLayer.x = this.labelLayer.x - Character.PADDING;
			this.backgroundLayer.y = this.labelLayer.y + Character.PADDING;
			this.backgroundSprite.width = this.uiLabel.width + Character.PADDING * 2;
			this.backgroundSprite.height = this.uiLabel.height + Character.PADDING * 2;

			this.underlineLayer.x = this.labelLayer.x - Character.PADDING;
			// The underline goes just under the label, e.g. with label height 24: 0 + 2 - 12 - 1 =
			// -11.
			this.underlineLayer.y = this.labelLayer.y + Character.PADDING - this.uiLabel.height / 2f - 1f;
			this.underlineSprite.width = this.uiLabel.width + Character.PADDING * 2;
			this.underlineSprite.height = Character.DEFAULT_UNDERLINE_WIDTH;

			this.chara = chara;
			this.size = size;
			this.cellWidth = cellWidth;
			this.cellHeight = cellHeight;
			this.isBold = isBold;
			this.color = color;

			this.initBaseX = 0.0f;
			this.initBaseY = 0.0f;

			// Starts as the full cell until SetupProportionalFont narrows or widens it.
			this.proportionalWidth = this.cellWidth;

			// Makes the character visible; ContinuousTextLayer deactivates it again to reveal it
			// later.
			Activate( );
		}

		//glyph
		public static Setting.Text.GlyphInfo GetGlyphInfo( string chara )
		{
			// Falls back to a fixed GlyphInfo(1, 0) when proportional layout is off, the character
			// is empty, there is no glyph table or the character is not in it.
			if( !Singleton<ScenarioEngine>.instance.IsCurrentProportionalFont( ) || string.IsNullOrEmpty( chara ) || Setting.text.glyphInfo == null || !Setting.text.glyphInfo.ContainsKey( chara ) )
			{
				return new Setting.Text.GlyphInfo( 1f, 0f );
			}

			return Setting.text.glyphInfo[chara];
		}

		/// <summary>
		/// プロポーショナルフォントを使用して描画する。
		/// </summary>
		/// <param name="prevChara">Previous chara.</param>
		public void SetupProportionalFont( string prevChara )
		{
			Setting.Text.GlyphInfo glyph = Character.GetGlyphInfo( this.chara );

			// Visible width of this glyph, e.g. a 24 px cell with glyph width 0.5 gives 12.
			float realpw = this.cellWidth * glyph.width;

			//オフセットを中央に持って来るように
			this.labelLayer.x = realpw * 0.5f + this.cellWidth * glyph.width * glyph.offset;
			this.backgroundLayer.x = realpw * 0.5f;
			this.underlineLayer.x = realpw * 0.5f;
			this.labelLayer.y = this.backgroundLayer.y = this.underlineLayer.y = 0f;
			// The underline sits half a label height minus 1 below, e.g. -11 for a 24 px label.
			this.underlineLayer.y -= this.uiLabel.height * 0.5f - 1f;

			//クワッドの幅は上とは関係なくセルサイズが適応されるので
			this.backgroundSprite.width = this.underlineSprite.width = Character.DEFAULT_UNDERLINE_WIDTH;
			this.backgroundSprite.height = Character.DEFAULT_UNDERLINE_WIDTH;
			float xScale = realpw / 2;
			this.backgroundSprite.transform.localScale = new Vector3( xScale, this.cellHeight / 2, 1f );
			this.underlineSprite.height = Character.DEFAULT_UNDERLINE_WIDTH;
			this.underlineSprite.transform.localScale = new Vector3( xScale, 1f, 1f );
			this.proportionalWidth = realpw;
			this.kerningWidth = 0.0f;

			float kerning = 0.0f;

			if( !string.IsNullOrEmpty( prevChara ) && ( glyph.pairKerning != null && glyph.pairKerning.Count > 0 ) )
			{
				// Only the first pair entry whose key equals prevChara is used.
				foreach( KeyValuePair<string, float> k in glyph.pairKerning )
				{
					if( k.Key.Equals( prevChara ) )
					{
						kerning = k.Value;
						break;
					}
				}
				// The kerning factor is relative to the glyph width, e.g. 12 * -0.1 = -1.2. The
				// background then moves from 6 to 6.6 and the width becomes 10.8, while the label
				// stays where it is.
				float kw = this.cellWidth * glyph.width * kerning;
				//前の文字とのカーニング更新
				if( 0f != kw )
				{
					this.backgroundLayer.x = this.backgroundLayer.x - kw * 0.5f;
					this.underlineLayer.x = this.backgroundLayer.x;
					xScale = ( realpw + kw ) / 2f;
					//更に拡張
					this.backgroundSprite.transform.localScale = new Vector3( xScale, this.cellHeight / 2f, 1f );
					this.underlineSprite.transform.localScale = new Vector3( xScale, 1f, 1f );
					this.proportionalWidth = realpw + kw;
					this.kerningWidth = kw;
				}
			}
		}

		/// <summary>
		/// プロポーショナルフォントを解除した時の挙動
		/// カーニング（字間）でその位置する文字の座標が原点になるように帳消し
		/// </summary>
		/// <param name="gap"></param>
		public void SetupKerning( float gap )
		{
			// Each part shifts by half the gap and the width grows by the whole gap, e.g. width 12
			// with gap 2 shifts by 1 and scales the 2 px sprites by 7 to span 14.
			this.labelLayer.x += gap * 0.5f;
			this.backgroundLayer.x += gap * 0.5f;
			this.underlineLayer.x += gap * 0.5f;
			this.proportionalWidth += gap;
			//更に拡張
			Vector3 s = new Vector3( this.proportionalWidth / 2f, this.cellHeight / 2f, 1 );
			this.underlineSprite.transform.localScale = new Vector3( s.x, 1f, 1f );
			this.backgroundSprite.transform.localScale = s;
		}

		/// <summary>
		/// ゆらし系の文字表現(ふるえるような文字列を確定で作る)
		/// </summary>
		public new void Update( )
		{
			// Each frame while shaking is on, a new random offset between 0 and textShakeWidth is
			// added to initBaseX and initBaseY. This applies only under a parent named "Text" and
			// never to fear-fade clones, which are marked isCopyObject.
			if( StateController.istextShake && this.GetParentLayer( ).gameObject.name == "Text" && !isCopyObject )
			{
				//その文字が入っているレイヤーにつける影響（文字主義はそうじゃないので）
				//textShakeWidth=>エンジンコンフィグ
				x = initBaseX + UnityEngine.Random.Range( 0, StateController.textShakeWidth );
				y = initBaseY + UnityEngine.Random.Range( 0, StateController.textShakeWidth );
			}
		}

	}//class Character
}//namespace ScenarioEngine
