using UnityEngine;
using System;
using System.Collections.Generic;

using System.Linq;

using Obnedor;
using Obnedor.UniLib;

namespace ScenarioEngine
{
	public class Setting : Singleton<Setting>
	{
		public const string DEFAULT_KEY = "def";

		#region Setting class/enum
		/// <summary>
		/// データを読み込む場所
		/// </summary>
		public enum DataLocation
		{
			WindowsLocal,   // Windows上のローカルディスク
			PhoneResource,  // 実機上のResource
			PhoneSD,        // 実機のSD
			PhoneDownload,  // 実機のローカルストレージ
			Auto,
			StreamingAssets,
		}

		/// <summary>
		/// フリックで扱う情報
		/// </summary>
		[System.Serializable]
		public class Flick
		{
			public float time;
			public float distance;

			public Flick( float time, float distance )
			{
				this.time = time;
				this.distance = distance;
			}
		}

		/// <summary>
		/// レイヤーの種類
		/// </summary>
		public enum LayerType
		{
			Normal,
			Texture,
			Text,
			LineCursor,
			PageCursor,
			TextureList,
			Combination,
		}

		/// <summary>
		/// １つのレイヤーを表すデータクラス
		/// </summary>
		[System.Serializable]
		public class Layer
		{
			public string name;
			public LayerType type;
			public string group;
			public float x;
			public float y;
			public float z;
			public bool isActive;
			public int width;
			public int height;
			public string image;
			public string cursorPrefabName;

			public Layer( string name, LayerType type, string group, 
						  float x, float y, float z,
						  int width = 0, int height = 0, string image = "",
						  string prefab_name = "",
						  bool is_active = true )
			{
				this.name = name;
				this.type = type;
				this.group = group;
				this.x = x;
				this.y = y;
				this.z = z;
				this.isActive = is_active;
				this.width = width;
				this.height = height;
				this.image = image;
				this.cursorPrefabName = prefab_name;
			}

			public void DebugInfo()
			{
				Debug.Log( "  Layer -----" );
				Debug.Log( "    name:" + this.name );
				Debug.Log( "    type:" + this.type );
			}
		}

		[System.Serializable]
		public class AutoSettingTextInfo
		{
			[SerializeField]
			int _minNumOfLine = 16;
			public int minNumOfLine { get { return this._minNumOfLine; } }
			
			[SerializeField]
			float _minScreenInch = 1.96f;
			public float minScreenInch { get { return this._minScreenInch; } }

			[SerializeField]
			float _minCellToFontSize = 0.8f;
			public float minCellToFontSize { get { return this._minCellToFontSize; } }

			[SerializeField]
			float _minHeightToWidth = 1.1f;
			public float minHeightToWidth { get { return this._minHeightToWidth; } }

			[SerializeField]
			int _maxNumOfLine = 25;
			public int maxNumOfLine { get { return this._maxNumOfLine; } }
			[SerializeField]
			float _maxScreenInch = 5.81f;
			public float maxScreenInch { get { return this._maxScreenInch; } }

			[SerializeField]
			float _maxCellToFontSize = 0.9f;
			public float maxCellToFontSize { get { return this._maxCellToFontSize; } }

			[SerializeField]
			float _maxHeightToWidth = 1.3f;
			public float maxHeightToWidth { get { return this._maxHeightToWidth; } }
		}

		[System.Serializable]
		public class Text
		{
			#region Constants.
			// 行数
			public const int	MIN_LINE		= 16;
			public const int	MAX_LINE		= 25;

			// 文字の大きさ
			public const int	MIN_LINE_SIZE	= 30;
			public const int	MAX_LINE_SIZE	= 20;

			// 文字の縦横比に関わる
			public const float	IPHONE_WIDTH_INCH	= 1.96f;	// 画面の横の長さ（インチ）
			public const float	IPAD_WIDTH_INCH		= 5.81f;
			public const float	WIDTH_TO_HEIGHT		= 1.1f;		// 文字の大きさ = 横の長さ * この値で決まる

			// 文字間隔
			public const float MIN_INTERVAL = 0.001f;
			public const float MAX_INTERVAL = 0.1f;

			[SerializeField]
			public AutoSettingTextInfo info;

			[HideInInspector]
			public int size;										// 文字の大きさ
			[HideInInspector]
			public float cellWidth;									// 文字間の横と縦の長さ
			[HideInInspector]
			public float cellHeight;								// 文字間の横と縦の長さ

			#endregion

			#region Language
			[System.Serializable]
			public class Language 
			{
				public Font dynamicFont;
				public string path;
				public string language = "English";
			}

			[SerializeField]
			Language[] _dynamicFont;

			int _useLanguage;
			public Font dynamicFont { get { return this._dynamicFont[ this.useLanguage ].dynamicFont; } }
			public int  useLanguage { get { return this._useLanguage; } }

			public void SetUseLanguage( int languageIndex )
			{
				if( this._dynamicFont == null ) { this._useLanguage = 0; return; }
				if( (languageIndex >= 0) && (languageIndex < this._dynamicFont.Length) ) { this._useLanguage = languageIndex; }
				else { this._useLanguage = 0; }
			}

			public void SetUseLanguage( string language )
			{
				if( (this._dynamicFont == null) || (this._dynamicFont.Length == 0) ) { this._useLanguage = 0; return; }

				int index = 0;
				foreach( Language item in this._dynamicFont )
				{
					if( item == null ){ continue; }
					if( item.language.Equals( language ) ){ this._useLanguage = index; break; }
					index++;
				}
			}

			public string languagePath { get { return this._dynamicFont[ this.useLanguage ].path; } }
			public int languageCount { get { return this._dynamicFont.Length; } }

			#endregion

			#region Dependence Setting.

			[SerializeField]
			int _numOfLine;
			public int numOfLine
			{
				get
				{
					if( this._numOfLine != this.previousNumOfLine ){ this.ResetSetting(); }
					return this._numOfLine;
				}
				set { this._numOfLine = value; }
			}

			/// <summary>
			/// 行数の情報をもとに、テキストの大きさやセルの大きさをセットする
			/// </summary>
			private void AutoResetSetting()
			{
				int numOfLine		= this.info.minNumOfLine;
				float heightToWidth	= this.info.minHeightToWidth;
				float cellToFontSize = this.info.minCellToFontSize;
#if UNITY_ANDROID || UNITY_IPHONE || UNITY_WP8 || UNITY_WINRT || UNITY_EDITOR
				float dpi = Screen.dpi;
				if( dpi > 0f )
				{
					float screenInch = Screen.currentResolution.width / dpi;
					if( screenInch >= info.maxScreenInch )
					{
						numOfLine		= this.info.maxNumOfLine;
						heightToWidth	= this.info.maxHeightToWidth;
						cellToFontSize	= this.info.maxCellToFontSize;
					}
					else if( screenInch <= info.minScreenInch )
					{
						numOfLine		= this.info.minNumOfLine;
						heightToWidth	= this.info.minHeightToWidth;
						cellToFontSize	= this.info.minCellToFontSize;
					}
					else
					{
						float percent = (screenInch - info.minScreenInch) / (info.maxScreenInch - info.minScreenInch);
						numOfLine		= info.minNumOfLine		+ Mathf.FloorToInt( (info.maxNumOfLine - info.minNumOfLine) * percent );
						heightToWidth	= info.minHeightToWidth	+ ((info.maxHeightToWidth - info.minHeightToWidth) * percent);
						cellToFontSize	= info.minCellToFontSize	+ ((info.maxCellToFontSize - info.minCellToFontSize) * percent);
					}
				}
#endif
				this.ResetSetting( numOfLine, heightToWidth, cellToFontSize );
			}

			/// <summary>
			/// 行数の値から、画面上に表示する折り返し可能文字数を取得
			/// </summary>
			public void ResetSetting()
			{
				if( this._numOfLine == 0 ) { this.AutoResetSetting(); }
				else { this.ResetSetting( this._numOfLine ); }
			}

			/// <summary>
			/// 行数の情報をもとに、テキストの大きさやセルの大きさをセットする
			/// </summary>
			/// <param name="numOfLine">行数</param>
			private void ResetSetting( int numOfLine )
			{
				this.ResetSetting( numOfLine, this.heightToWidth, this.cellToFontSize );
			}

			/// <summary>
			/// 行数の情報をもとに、テキストの大きさやセルの大きさをセットする
			/// </summary>
			/// <param name="numOfLine">行数</param>
			private void ResetSetting( int numOfLine, float heightToWidth, float cellToFontSize )
			{
				// 行数から文字の大きさなどを取る
				this._numOfLine  = numOfLine;
				this.cellWidth  = this.baseLayerWidth / numOfLine;
				this.cellHeight = this.cellWidth * heightToWidth;
				this.size       = Mathf.CeilToInt( this.cellWidth * cellToFontSize );

				this.previousNumOfLine = numOfLine;
			}

			#endregion

			[SerializeField]
			public InterdictionType interdictionType;

			[SerializeField]
			public int baseLayerWidth = 440;

			private int previousNumOfLine	= -1;		// メッセージの行数が変わったかどうかの監視用

			public float cellToFontSize		= 0.9f;		// 文字の大きさ = 横の長さ * この値で決まる
			public float heightToWidth		= 1.1f;

			public float interval			= 0.04f;	// 縦の行間（横の文字間隔は cellWidth で決まる）

			public int reserveCount			= 100;		// 半角英数が表示幅を超えたらもう１文字予約する
			public string alphanumeric		= "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?\"#$%&()[]{}<>=+-*/,.:;@'\\^_`|~ ";
			public bool isAlphanumericHalf	= true;
			public float isAlphanumericHalfSize	= 0.5f;
			public string notPermittedAtStartCharacters	= ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";
			public string notPermittedAtEndCharacters	= "([｛〔〈《「『【〘〖〝‘“｟«";

			[SerializeField]
			public Dictionary<string, GlyphInfo> glyphInfo = new Dictionary<string, GlyphInfo>();
			[System.Serializable]
			public class GlyphInfo
			{
				public float width = 1;
				public float offset;
				public Dictionary<string, float> pairKerning = new Dictionary<string, float>();

				public GlyphInfo( float width, float offset )
				{
					this.Set( width, offset );
				}

				public void Set( float width, float offset )
				{
					this.width = width;
					this.offset = offset;
				}
			}

			public Text( int size, float cellWidth, float cellHeight, float interval, int numOfLine )
			{
				this.size		= size;
				this.cellWidth	= cellWidth;
				this.cellHeight	= cellHeight;
				this.interval	= interval;
				this.numOfLine	= numOfLine;

				this.notPermittedAtStartCharacters	= ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞーァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";
				this.notPermittedAtEndCharacters	= "([｛〔〈《「『【〘〖〝‘“｟«";

				this.alphanumeric		= "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?\"#$%&()[]{}<>=+-*/,.:;@'\\^_`|~ ";
				this.isAlphanumericHalf	= true;
			}

			/// <summary>
			/// 置き換える設定からフォント、使用言語、グリフ情報と禁則の種類を引き継ぐ
			/// </summary>
			public void TakeOver( Text text )
			{
				this._dynamicFont		= text._dynamicFont;
				this._useLanguage		= text._useLanguage;
				this.glyphInfo			= text.glyphInfo;
				this.interdictionType	= text.interdictionType;
			}

			public void DebugInfo()
			{
				Debug.Log( "  Text -----" );
				Debug.Log( "    Font: " + this._dynamicFont.Length );
				Debug.Log( "    BaseLayer: " + this.baseLayerWidth );
			}

			public enum InterdictionType
			{
				RaguGumi,
				Justification,
			}
		}

		/// <summary>
		/// １つの選択肢代表するデータクラス
		/// </summary>
		[System.Serializable]
		public class Selection
		{
			public string name;
			public string prefabName;
			public int numOfColumn;

			public Selection( string name, string prefabName, int numOfColumn )
			{
				this.name = name;
				this.prefabName = prefabName;
				this.numOfColumn = numOfColumn;
			}
		}

		/// <summary>
		/// ファイル位置を示す文字列
		/// </summary>
		[System.Serializable]
		public class Path
		{
			public string pathList;
			public string basePath;
			public string scriptDir;
			public string imageDir;
			public string soundDir;
			public string utilityDir;
			public string firstScriptFilename;
			public string defineFilename;
			public string topScriptFilename;
			public string glyphInfoScriptFilename;

			public Path()
			{
				this.pathList = string.Empty;
				this.basePath = string.Empty;
				this.scriptDir = string.Empty;
				this.imageDir = string.Empty;
				this.soundDir = string.Empty;
				this.firstScriptFilename = string.Empty;
				this.defineFilename = string.Empty;
				this.topScriptFilename = string.Empty;
				this.glyphInfoScriptFilename = string.Empty;
			}
		}

		/// <summary>
		/// 画面の向き
		/// </summary>
		public enum Orientation
		{
			Portrait,	// 縦
			Landscape,	// 横
		}

		/// <summary>
		/// 各色情報を表すデータクラス
		/// </summary>
		[System.Serializable]
		public class ColorInfo
		{
			public string name;
			public Color color;
		}

		[System.Serializable]
		public class TextSet
		{
			public string name;
			public string textLayer;
			public string nameLayer;

			public TextSet( string name, string textLayer, string nameLayer )
			{
				this.name		= name;
				this.textLayer	= textLayer;
				this.nameLayer	= nameLayer;
			}
		}

		#endregion

		#region Settings
		[SerializeField]
		int _width;
		public static int width
		{
			get{ return Setting.instance._width; }
			private set{ Setting.instance._width = value; }
		}

		[SerializeField]
		int _height;
		public static int height
		{
			get{ return Setting.instance._height; }
			private set{ Setting.instance._height = value; }
		}

		[SerializeField]
		int _effectwidth;
		public static int effectwidth
		{
			get{ return Setting.instance._effectwidth; }
			private set{ Setting.instance._effectwidth = value; }
		}

		[SerializeField]
		int _effectheight;
		public static int effectheight
		{
			get{ return Setting.instance._effectheight; }
			private set{ Setting.instance._effectheight = value; }
		}

		[SerializeField]
		int _imageWidth;		///< 画像を表示する基本の横幅
		public static int imageWidth
		{
			get{ return Setting.instance._imageWidth; }
			set{ Setting.instance._imageWidth = value; }
		}

		[SerializeField]
		int _imageHeight;		///< 画像を表示する基本の縦幅
		public static int imageHeight
		{
			get{ return Setting.instance._imageHeight; }
			set{ Setting.instance._imageHeight = value; }
		}

		[SerializeField]
		int _scriptWidth;		///< シナリオを基本に動かすの横幅
		public static int scriptWidth
		{
			get{ return Setting.instance._scriptWidth; }
			set{ Setting.instance._scriptWidth = value; }
		}

		[SerializeField]
		int _scriptHeight;		///< シナリオを基本に動かすの縦幅
		public static int scriptHeight
		{
			get{ return Setting.instance._scriptHeight; }
			set{ Setting.instance._scriptHeight = value; }
		}

		[SerializeField]
		Orientation _orientation;		///< 端末の向き
		public static Orientation orientation
		{
			get{ return Setting.instance._orientation; }
			set{ Setting.instance._orientation = value; }
		}

		public static Vector2 imageScale
		{
			get{ return new Vector2( Setting.imageScaleX, Setting.imageScaleY ); }
		}

		public static float imageScaleX
		{
			get{ return (float)Setting.instance._width  / Setting.instance._imageWidth;  }
		}

		public static float imageScaleY
		{
			get{ return (float)Setting.instance._height / Setting.instance._imageHeight; }
		}

		public static Vector2 scriptScale
		{
			get{ return new Vector2( Setting.scriptScaleX, Setting.scriptScaleY ); }
		}

		public static float scriptScaleX
		{
			get{ return (float)Setting.instance._width  / Setting.instance._scriptWidth;  }
		}

		public static float scriptScaleY
		{
			get{ return (float)Setting.instance._height / Setting.instance._scriptHeight; }
		}

		[SerializeField]
		Rect _rectForCentering;
		public static Rect rectForCentering
		{
			get{ return Setting.instance._rectForCentering; }
		}

		[SerializeField]
		int _fps;
		public static int fps
		{
			get{ return Setting.instance._fps; }
		}

		[SerializeField]
		Flick _flick;
		public static Flick flick
		{
			get{ return Setting.instance._flick; }
		}

		[SerializeField]
		int _historyLength;
		public static int historyLength
		{
			get{ return Setting.instance._historyLength; }
		}

		[SerializeField]
		ColorInfo[] _color;
		Dictionary<string, Color> _colorDictionary = new Dictionary<string, Color>();
		public static Dictionary<string, Color> color
		{
			get{ return Setting.instance._colorDictionary; }
		}

		[SerializeField]
		string[] _shakeLayerName;
		List<string> _shakeLayerNameList = new List<string>();
		public static List<string> shakeLayerName
		{
			get{ return Setting.instance._shakeLayerNameList; }
		}

		[SerializeField]
		DataLocation _location = DataLocation.Auto;
		public static DataLocation location
		{
			get{ return Setting.instance._location; }
			set{ Setting.instance._location = value; }
		}

		[SerializeField]
		Path _windowPath;
		public static Path windowPath
		{
			get{ return Setting.instance._windowPath; }
		}

		[SerializeField]
		Path _phoneResourcePath;
		public static Path phoneResourcePath
		{
			get{ return Setting.instance._phoneResourcePath; }
		}

		[SerializeField]
		Path _phoneDownloadPath;
		public static Path phoneDownloadPath
		{
			get{ return Setting.instance._phoneDownloadPath; }
		}

		[SerializeField]
		Path _phoneSDPath;
		public static Path phoneSDPath
		{
			get{ return Setting.instance._phoneSDPath; }
		}

		[SerializeField]
		Path _streamingAssetsPath;
		public static Path streamingAssetsPath
		{
			get{ return Setting.instance._streamingAssetsPath; }
		}

		[SerializeField]
		Text _text;
		public static Text text
		{
			get{ return Setting.instance._text; }
		}

		[SerializeField]
		TextSet[] _textSet;
		Dictionary<string, TextSet> _textSetDictionary = new Dictionary<string, TextSet>();
		public static Dictionary<string, TextSet> textSet
		{
			get{ return Setting.instance._textSetDictionary; }
		}

		[SerializeField]
		Layer[] _layer;
		List<Layer> _layerList = new List<Layer>();
		public static List<Layer> layer
		{
			get{ return Setting.instance._layerList; }
		}

		[ContextMenu( "Layer Sort" )]
		public void LayerSort()
		{
			if( (this._layer == null) || (this._layer.Length <= 1) ) { return; }

			List<Layer> layerList = this._layer.ToList<Layer>();
			layerList.Sort( delegate(Layer A, Layer B){ return B.z.CompareTo( A.z ); } );
			this._layer = layerList.ToArray();
			layerList.Clear();

			layerList = null;
		}

		[SerializeField]
		Selection[] _selection;
		List<Selection> _selectionList = new List<Selection>();
		public static List<Selection> selection
		{
			get{ return Setting.instance._selectionList; }
		}

		#endregion

		public Setting() {}

		#region Temporary settings 

		public void DebugInfo()
		{
			Debug.Log( "Setting -----" );

			this._text.DebugInfo();

			Debug.Log( "Layer: " );
			foreach( Layer item in this._layer ){
				item.DebugInfo();
			}

			Debug.Log( "LayerList: " );
			foreach( Layer item in this._layerList )
			{
				item.DebugInfo();
			}
		}

		public static void StaticDebugInfo()
		{
			Setting.instance.DebugInfo();
		}

		#endregion

		#region Initialization

		protected void _OverwriteSetting( Dictionary<string,object> settings )
		{

		}

		public static void Initialize()
		{
			Setting.instance._Initialize();
		}

		protected void _Initialize()
		{
			Debug.Log( "Setting Initialize" );

			Dictionary<string,object> setting_json = new Dictionary<string, object>();

			// リソースフォルダと実行パスから「Settings-common」を読み、Jsonとしてデシリアライズし、データに載せる
			setting_json = setting_json.MergeDictionary( "Settings-common".LoadResourceText().DeserializeJson() as Dictionary<string,object> );
			setting_json = setting_json.MergeDictionary( (ResourceManager.GetExecPath()+"/Settings-common.json").ReadTextFile().DeserializeJson() as Dictionary<string,object> );
			this._InitializeOverrideSetting( setting_json );

			string orientationString = "landscape";
			if( this._orientation == Orientation.Portrait ){ orientationString = "portrait"; }

			// デフォルトの読み込み
            setting_json = setting_json.MergeDictionary( ("Settings-"+orientationString).LoadResourceText().DeserializeJson() as Dictionary<string,object> );
            setting_json = setting_json.MergeDictionary( (ResourceManager.GetExecPath()+"/Settings-"+orientationString+".json").ReadTextFile().DeserializeJson() as Dictionary<string,object> );

			// 情報を上書き
			this._InitializeOverrideSetting( setting_json );

			// リストの下作り
			this._rectForCentering.width  = this._width;
			this._rectForCentering.height = this._height;

			if( this._color != null ){
				foreach( ColorInfo item in this._color ){
					if( string.IsNullOrEmpty( item.name ) ){ continue; }
		    		this._colorDictionary[item.name] = item.color;  
				}
			}

			if( this._textSet != null ){
				foreach( TextSet item in this._textSet ){
					if( string.IsNullOrEmpty( item.name ) ){ continue; }
		    		this._textSetDictionary[item.name] = item;  
				}
			}

			if( this._shakeLayerName != null ){
				this._shakeLayerNameList = this._shakeLayerName.ToList<string>();
			}

			if( this._selection != null ){
				this._selectionList = this._selection.ToList<Selection>();
			}

			// レイヤーは、定義する順を保ちたいのでリストのみ
			this._layerList = this._layer.ToList<Layer>();

			text.ResetSetting();

			#region Autoの場合、プラットフォーム毎に読み込み方法を変更する
			if( location == DataLocation.Auto )
			{
				switch( Application.platform )
				{
				case RuntimePlatform.Android:	location = DataLocation.PhoneDownload;	break;
				case RuntimePlatform.IPhonePlayer:	location = DataLocation.PhoneDownload;	break;
				default:
					if( UniLibEditorPrefsConfig.IsDownloadResource ){
						location = DataLocation.PhoneDownload;
					}else{
						location = DataLocation.WindowsLocal;
					}
					break;
				}
			}
			#endregion
		}
		#endregion

		#region Initialize
		/// <summary>
		/// データの初期化
		/// </summary>
		protected void _InitializeOverrideSetting( Dictionary<string,object> setting_json )
		{
			this._width  = ObnedorTools.GetDictionaryValue<int>( setting_json, "width",  this._width,  true );
			this._height = ObnedorTools.GetDictionaryValue<int>( setting_json, "height", this._height, true );

			this._imageWidth  = ObnedorTools.GetDictionaryValue<int>( setting_json, "imageWidth",  this._imageWidth,  true );
			this._imageHeight = ObnedorTools.GetDictionaryValue<int>( setting_json, "imageHeight", this._imageHeight, true );

			this._scriptWidth  = ObnedorTools.GetDictionaryValue<int>( setting_json, "scriptWidth",  this._scriptWidth,  true );
			this._scriptHeight = ObnedorTools.GetDictionaryValue<int>( setting_json, "scriptHeight", this._scriptHeight, true );

			string tempOrientationString = (this._orientation == Orientation.Landscape) ? "landscape" : "portrait";
			tempOrientationString = ObnedorTools.GetDictionaryValue<string>( setting_json, "orientation",  tempOrientationString,  true );
			this._orientation = tempOrientationString.ToLower().Equals( "landscape" ) ? Orientation.Landscape : Orientation.Portrait;

			#region Layer
			List<object> layerList = ObnedorTools.GetDictionaryValue<List<object>>( setting_json, "layer", null, true );
			if( layerList != null )
			{
				foreach( Dictionary<string,object> item in layerList )
				{
					string name		= ObnedorTools.GetDictionaryValue<string>( item, "name", string.Empty, true );

					Layer layer = null;
					if( this._layer == null ){ this._layer = new Layer[ 0 ]; }

					foreach( Layer searchItem in this._layer )
					{
						if( searchItem.name.Equals( name ) )
						{
							layer = searchItem;
							break;
						}
					}

					if( layer == null )
					{
						layer = new Layer( name, LayerType.Text, null, 0f, 0f, 0f );
						this._layer = this._layer.AppendArray<Layer>( 1, layer );
					}

					Array values = Enum.GetValues( typeof(LayerType) );
					string type		= ObnedorTools.GetDictionaryValue<string>( item, "type", null, true );
					if( !string.IsNullOrEmpty(type) )
					{
						foreach( LayerType enumItem in values )
						{
							if( type.ToUpper().Equals( enumItem.ToString().ToUpper() ) )
							{
								layer.type = enumItem;
							}
						}
					}

					layer.x				= ObnedorTools.GetDictionaryValue<float>(  item, "x", layer.x,  true );
					layer.y				= ObnedorTools.GetDictionaryValue<float>(  item, "y", layer.y,  true );
					layer.z				= ObnedorTools.GetDictionaryValue<float>(  item, "z", layer.z,  true );

					layer.width			= ObnedorTools.GetDictionaryValue<int>(  item, "width",  layer.width,  true );
					layer.height		= ObnedorTools.GetDictionaryValue<int>(  item, "height", layer.height, true );
					layer.image			= ObnedorTools.GetDictionaryValue<string>( item, "image", layer.image, true );

					layer.isActive		= ObnedorTools.IntToBool( ObnedorTools.GetDictionaryValue<int>(  item, "is_active", ObnedorTools.BoolToInt(layer.isActive), true ) );

					layer.cursorPrefabName = ObnedorTools.GetDictionaryValue<string>( item, "cursorPrefabName", layer.cursorPrefabName, true );
				}
			}
			#endregion

			#region Text
			Dictionary<string,object> textSetting = ObnedorTools.GetDictionaryValue<Dictionary<string,object>>( setting_json, "text", null, true );
			if( textSetting != null )
			{
				this._text.numOfLine	= ObnedorTools.GetDictionaryValue<int>(    textSetting, "numOfLine",	  this._text.numOfLine,	  true );
				this._text.interval		= ObnedorTools.GetDictionaryValue<float>(  textSetting, "interval",	  this._text.interval,	  true );

				this._text.baseLayerWidth = ObnedorTools.GetDictionaryValue<int>(  textSetting, "baseLayerWidth",  this._text.baseLayerWidth,  true );
				this._text.heightToWidth  = ObnedorTools.GetDictionaryValue<float>(  textSetting, "heightToWidth",   this._text.heightToWidth,   true );
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// ユーザーの情報を取得して、テキストの情報をセットする
		/// </summary>
		public static void InitializeTextSetting( int line )
		{
			if( line < Setting.Text.MIN_LINE ){ line = Setting.Text.MIN_LINE; }
			if( line > Setting.Text.MAX_LINE ){ line = Setting.Text.MAX_LINE; }

			float per = (line - Setting.Text.MIN_LINE) / (float)(Setting.Text.MAX_LINE - Setting.Text.MIN_LINE);

			InitializeTextSetting( line, Setting.Text.MIN_LINE_SIZE - Mathf.CeilToInt( 10 * per ) );
		}

		private static void InitializeTextSetting( int line, int size )
		{
			int width = 0;
			foreach( Setting.Layer item in Setting.layer )
			{
				if( item.name.Equals("Text") )
				{
					width = item.width;
					break;
				}
			}
			float cellWidth		= width / line;
			float cellHeight	= cellWidth * (1.1f * ((line + 16) / 32f));

			Text text = new Text( size, cellWidth, cellHeight, 0.04f, line );
			text.notPermittedAtStartCharacters	= ",)]｝、〕〉》」』】〙〗〟’”｠»ゝゞァィゥェォッャュョヵヶぁぃぅぇぉっゃゅょゕゖ　‐゠–〜～?!‼⁇⁈⁉・:;/。.";
			text.notPermittedAtEndCharacters	= "([｛〔〈《「『【〘〖〝‘“｟«";
			text.TakeOver( Setting.instance._text );

			Setting.instance._text = text;
		}

		public static void InitializeTextSetting()
		{
			int line = Setting.Text.MIN_LINE;
			int size = Setting.Text.MIN_LINE_SIZE;

		#if UNITY_ANDROID || UNITY_IPHONE || UNITY_WP8 || UNITY_WINRT || UNITY_EDITOR
		
			{
				float resWidth = UnityEngine.Screen.currentResolution.width;
				float dpi = UnityEngine.Screen.dpi;

				if( dpi > 0 )
				{
					float screenInch = resWidth / dpi;

					if( screenInch >= Setting.Text.IPAD_WIDTH_INCH ){
						line = Setting.Text.MAX_LINE;
						size = Setting.Text.MAX_LINE_SIZE;

					}else if( screenInch <= Setting.Text.IPHONE_WIDTH_INCH ){
						line = Setting.Text.MIN_LINE;
						size = Setting.Text.MIN_LINE_SIZE;
					}else{
						float percent = (screenInch - Setting.Text.IPHONE_WIDTH_INCH) / (Setting.Text.IPAD_WIDTH_INCH - Setting.Text.IPHONE_WIDTH_INCH);
						line = Setting.Text.MIN_LINE + Mathf.FloorToInt( 9.0f * percent );

						size = Setting.Text.MIN_LINE_SIZE - Mathf.CeilToInt( 10.0f * percent );
					}
				}
			}
		#endif

			InitializeTextSetting( line, size );
		}

        public static bool LoadGlyphInfo()
		{
			return Setting.instance._LoadGlyphInfo();
		}

		private bool _LoadGlyphInfo()
		{
			if( text.glyphInfo == null ){ text.glyphInfo = new Dictionary<string, Text.GlyphInfo>(); }

			// シナリオスクリプト - グリフ情報
			string script = ResourceManager.GetGlyphInfoScript();
			if( string.IsNullOrEmpty( script ) ){
				text.glyphInfo.Clear();
				Debugger.Log( "No Find Glyph Info File." );
				return false;
			}
			script = script.Replace("\r\n","\n");
			string[] lines = script.Split( '\n' );

			foreach( string line in lines )
			{
				string content = line;

				int idx = content.IndexOf( "//" );
				if( idx >= 0 )
				{
					content = content.Substring( 0, idx );
				}

				if( string.IsNullOrEmpty( content ) ){ continue; }

				content = content.Replace(" ", string.Empty);
				if( string.IsNullOrEmpty( content ) ){ continue; }
				string[] items = content.Split( ',' );

				// 1 - 名前
				items[0] = this.GetGlyphString( items[0] );

				// 2　横幅
				// 3　オフセット
				Text.GlyphInfo glyphInfo = new Text.GlyphInfo( this.GetFloat( items[1], 1 ), this.GetFloat( items[2], 0 ) );

				// 4　カーニングペアの個数
				// 5 - 名前
				// 6 - カーニングペア
				if( items.Length >= 6 )
				{
					for( int i=4; i<items.Length; i+=2 )
					{
						items[i] = this.GetGlyphString( items[i] );
						glyphInfo.pairKerning[ items[ i ] ] = this.GetFloat( items[i+1], 0 );
					}
				}

				text.glyphInfo[ items[0] ] = glyphInfo;
			}

			return true;
		}

		private string GetGlyphString( string data ) {
			string def = data;
			if( data.Equals( "canma" ) ){ def = ","; }
			if( data.Equals( "space" ) ){ def = " "; }
			return def;
		}

		private float GetFloat( string p, float def ) {
			float value = def;
			if( float.TryParse( p, out value ) ) { value = float.Parse( p ); }
			else { value = def; }
			return value;
		}
	}
}
