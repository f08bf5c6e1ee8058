// A stand-in for the NGUI widgets, not NGUI itself: nothing is drawn, a widget keeps its properties,
// and a label that resizes freely measures its text plainly, fontSize wide per character.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		Center,
		TopLeft,
	}

	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private Pivot mPivot = Pivot.Center;
	[SerializeField] private int mDepth;
	[SerializeField] private int mWidth = 100;
	[SerializeField] private int mHeight = 100;

	public float alpha
	{
		get { return this.mColor.a; }
		set { this.mColor.a = value; }
	}

	public Color color
	{
		get { return this.mColor; }
		set { this.mColor = value; }
	}

	public Pivot pivot
	{
		get { return this.mPivot; }
		set { this.mPivot = value; }
	}

	public int depth
	{
		get { return this.mDepth; }
		set { this.mDepth = value; }
	}

	public virtual int width
	{
		get { return this.mWidth; }
		// Stores any value as given in this stub; NGUI clamps a width to the widget's minimum and
		// keeps its pivot point in place.
		set { this.mWidth = value; }
	}

	public virtual int height
	{
		get { return this.mHeight; }
		set { this.mHeight = value; }
	}

	public void ParentHasChanged()
	{
	}

	/// <summary>
	/// Does nothing in this stub; in NGUI it flags the widget so its geometry is rebuilt on the
	/// next update.
	/// </summary>
	public void MarkAsChanged()
	{
	}
}

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;
	[SerializeField] private Material mMaterial;
	[SerializeField] private Shader mShader;

	public Texture mainTexture
	{
		get { return this.mTexture; }
		set { this.mTexture = value; }
	}

	public Material material
	{
		get { return this.mMaterial; }
		set { this.mMaterial = value; }
	}

	public Shader shader
	{
		get { return this.mShader; }
	}
}

public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	[SerializeField] private string mSpriteName;

	public UIAtlas atlas
	{
		get { return this.mAtlas; }
		set { this.mAtlas = value; }
	}

	public string spriteName
	{
		get { return this.mSpriteName; }
		set { this.mSpriteName = value; }
	}
}

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeFreely,
	}

	public enum Effect
	{
		None,
		Outline8,
	}

	[SerializeField] private string mText = string.Empty;
	[SerializeField] private int mFontSize = 16;
	[SerializeField] private FontStyle mFontStyle;
	[SerializeField] private Font mTrueTypeFont;
	[SerializeField] private Overflow mOverflow;
	[SerializeField] private Effect mEffectStyle;
	[SerializeField] private Vector2 mEffectDistance = new Vector2(1f, 1f);
	[SerializeField] private Color mEffectColor = new Color(0f, 0f, 0f, 1f);

	public string text
	{
		get { return this.mText; }
		set { this.mText = value; }
	}

	public int fontSize
	{
		get { return this.mFontSize; }
		set { this.mFontSize = value; }
	}

	public FontStyle fontStyle
	{
		get { return this.mFontStyle; }
		set { this.mFontStyle = value; }
	}

	public Font trueTypeFont
	{
		get { return this.mTrueTypeFont; }
		set { this.mTrueTypeFont = value; }
	}

	public Overflow overflowMethod
	{
		get { return this.mOverflow; }
		set { this.mOverflow = value; }
	}

	public Effect effectStyle
	{
		get { return this.mEffectStyle; }
		set { this.mEffectStyle = value; }
	}

	public Vector2 effectDistance
	{
		get { return this.mEffectDistance; }
		set { this.mEffectDistance = value; }
	}

	public Color effectColor
	{
		get { return this.mEffectColor; }
		set { this.mEffectColor = value; }
	}

	public override int width
	{
		get { return this.mOverflow == Overflow.ResizeFreely ? this.mFontSize * this.mText.Length : base.width; }
		set { base.width = value; }
	}

	public override int height
	{
		get { return this.mOverflow == Overflow.ResizeFreely ? this.mFontSize : base.height; }
		set { base.height = value; }
	}
}

public class UIFont : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
}

public static class NGUITools
{
	/// <summary>
	/// A new child GameObject under parent, holding a new T.
	/// </summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		// NGUI also gives the new widget the next depth among go's widgets; this stub leaves its
		// depth at 0.
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		child.transform.parent = go.transform;
		return child.AddComponent<T>();
	}
}
