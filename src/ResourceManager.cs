/*
 * Resolves where scenario resources live, loads text, textures, sounds and atlases from there, and
 * caches the utility scripts. Initialize must run first. It picks the language folders, builds
 * every path prefix for the current Setting.location, then loads the define, top and glyph files
 * and signals completion through its callback. Each later loader reads Setting.location again.
 * WindowsLocal and PhoneResource read synchronously and hand the result to the callback before
 * returning, while PhoneDownload and StreamingAssets pass the callback to AssetBundleLoader or
 * StreamingAssetsLoader and return an empty string. All state lives on the singleton instance, and
 * static properties expose it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Obnedor.UniLib;
using Obnedor.UniLib.Data;
using Obnedor.UniLib.Resource;

namespace ScenarioEngine
{
    /// <summary>
    /// リソースを管理する。
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// Sentinel for "no start page configured"; HasPage compares page against it, and only a
        /// firstScriptPage entry in the path list or SetPage replaces it.
        /// </summary>
        private const int DEFAULT_PAGE_INDEX = -1;

        private Texture _ReturnTextureBuffer;
        public static Texture ReturnTextureBuffer
        {
            get { return instance._ReturnTextureBuffer; }
            private set { instance._ReturnTextureBuffer = value; }
        }
        private string _ReturnTextBuffer = string.Empty;
        /// <summary>
        /// Written only at the end of a synchronous LoadText, with CRLF turned into LF; LoadScript,
        /// LoadFlowchart and LoadFlowchartTitle return whatever it holds at the moment they finish.
        /// </summary>
        public static string ReturnTextBuffer
        {
            get { return instance._ReturnTextBuffer; }
            private set { instance._ReturnTextBuffer = value; }
        }
        
        private AudioClip _ReturnAudioClip;
        /// <summary>
        /// Holds the clip from the most recent LoadSound call, which is null when the lookup
        /// failed.
        /// </summary>
        public static AudioClip ReturnAudioClip
        {
            get { return instance._ReturnAudioClip; }
            private set { instance._ReturnAudioClip = value; }
        }
        
        private string _LoadTextFilename;
        /// <summary>
        /// Keeps the requested name with its extension, because the PhoneResource and PhoneDownload
        /// branches strip the extension from their local copy after storing it.
        /// </summary>
        public static string LoadTextFilename
        {
            get { return instance._LoadTextFilename; }
            private set { instance._LoadTextFilename = value; }
        }


        private string _absoluteResourceRootPath;
        /// <summary>
        /// Resolved lazily on first read, so code that touches it before any explicit choice gets
        /// the stored or default storage root.
        /// </summary>
        public static string AbsoluteResourceRootPath
        {
            get {

                // default is cache
				// 指定が無い場合はデフォルトのCACHEを使用
                if(string.IsNullOrEmpty(instance._absoluteResourceRootPath))
                {
                    // This key is the one SetAbsoluteResourceRootPathStorageType writes, so a
                    // choice made in an earlier run is restored here.
                    string type = PlayerPrefs.GetString ("scenarioengine.resourcemanager.AbsoluteResourceRootPath");
                    if(string.IsNullOrEmpty(type))
					{                  
						type = STORAGE_TYPE_CACHE;
					}
                    // The setter persists the type again; if shared_external fails, the field
                    // stays empty, this getter returns it unchanged, and the next read retries the
                    // lookup.
                    SetAbsoluteResourceRootPathStorageType (type);
                }

                return instance._absoluteResourceRootPath;
            }
        }

		/// <summary>
		/// These values are what PlayerPrefs stores; any other string passed to the setter is taken
		/// as a literal root path.
		/// </summary>
		public const string STORAGE_TYPE_EXTERNAL = "external";
		public const string STORAGE_TYPE_SHARED_EXTERNAL = "shared_external";
		public const string STORAGE_TYPE_CACHE = "cache";

        /// <summary>
        /// Maps a storage type to a root directory, persists the type, and returns false only when
        /// the shared external directory cannot be found.
        /// </summary>
        public static bool SetAbsoluteResourceRootPathStorageType(string type)
        {
            // Assigned before any branch, so the type field changes even on the shared_external
            // failure path below.
            instance._absoluteResourceRootPathStorageType = type;
            if (type == STORAGE_TYPE_EXTERNAL)
            {
                instance._absoluteResourceRootPath = Application.persistentDataPath;
                Debug.Log ("ResourceManager: change download resource[storage]: " + instance._absoluteResourceRootPath);
            }
            else if (type == STORAGE_TYPE_CACHE)
            {
                instance._absoluteResourceRootPath = Application.temporaryCachePath;
                Debug.Log ("ResourceManager: change download resource[cache]: " + instance._absoluteResourceRootPath);
            } 
            else if( type == STORAGE_TYPE_SHARED_EXTERNAL)
            {

                string externalStorageDirectory = ObnedorTools.GetExternalStorageDirectory();

                if(!string.IsNullOrEmpty(externalStorageDirectory))
                {

                    // For example, an external storage directory "<dir>" gives the root
                    // "<dir>/<AndroidPackageName>".
                    externalStorageDirectory = externalStorageDirectory + "/" + UniLibSettings.GetInstance().AndroidPackageName;

                    instance._absoluteResourceRootPath = externalStorageDirectory;

                } else {

                    Debug.Log ("ResourceManager: exteral storage dir failed");
                    // Returning here skips the PlayerPrefs write, so the persisted type and the
                    // current root stay as they were.
                    return false;
                }

                Debug.Log ("ResourceManager: change download resource[shared external]: " + instance._absoluteResourceRootPath);
            }
            else
            {
                // Fallback branch: a type such as "/data/res" becomes the root itself and is also
                // what gets persisted, so it is restored as a path next time.
                instance._absoluteResourceRootPath = type;
            }

            PlayerPrefs.SetString ("scenarioengine.resourcemanager.AbsoluteResourceRootPath", type);
            PlayerPrefs.Save ();

            return true;
        }


        /// <summary>
        /// Set by LoadAtlasDownload to the requested name before its extension is stripped.
        /// </summary>
        private string _LoadAtlasFilename;
        public static string LoadAtlasFilename
        {
            get { return instance._LoadAtlasFilename; }
            private set { instance._LoadAtlasFilename = value; }
        }

        /// <summary>
        /// Path prefixes filled by Initialize; until then each is empty, so loaders would use bare
        /// file names.
        /// </summary>
        private string basePath = string.Empty;
        private string imagePathcommon = string.Empty;
		private string imagePathlanguage = string.Empty;
        private string scriptPath = string.Empty;
        private string utilityPath = string.Empty;
        private string firstScriptFilename = string.Empty;
        private string defineFilename = string.Empty;
        private string topScriptFilename = string.Empty;
        private string glyphScriptFilename = string.Empty;
        private string soundPath = string.Empty;
        /// <summary>
        /// Format templates that take a numeric id through string.Format in GetFlowchartFilename
        /// and GetFlowchartTitleFilename.
        /// </summary>
        private string flowchartFilename = "chapter{0}_flow.txt";
        private string flowchartTitleFilename = "flowchart{0}titleatlas";
        private string endlistFilename = "ending_list.txt";

        private int page = DEFAULT_PAGE_INDEX;

        /// <summary>
        /// Contents of the utility files, filled by ReloadUtilityFiles with backslashes changed to
        /// forward slashes.
        /// </summary>
        private string defineString = string.Empty;
        private string topScript = string.Empty;
        private string glyphScript = string.Empty;

        private string _absoluteResourceRootPathStorageType = STORAGE_TYPE_CACHE;

        /// <summary>
        /// Path segments inserted between basePath and each resource folder; the common image and
        /// sound segments stay fixed, while the language image and scenario segments are replaced
        /// by Initialize.
        /// </summary>
        private string CommonPathImage = "common/";
        private string languagePathImage = "en/";
        private string languagePathSound = "common/";
        private string languagePathScenario = "jp/";
        public ResourceManager()
        {


        }
        /// <summary>
        /// Builds the paths in a fixed order: language segments first, because every location
        /// branch concatenates them; then the location-specific prefixes; then ReloadUtilityFiles,
        /// which needs the finished file names and calls callback.
        /// </summary>
        public static void Initialize(Action callback)		  	  	 
        {
            Debugger.Log("location in resourcemanager", Setting.location);
            string Lang = Singleton<ScenarioEngine>.instance.Language;
            // Compares the enum name with the engine language string: "Japanese" selects jp/, and
            // every other value, English included, selects en/ for both scenario and image
            // folders.
            if ((SystemLanguage.Japanese).ToString ().Equals (Lang))
			{
				Singleton<ResourceManager>.instance.languagePathScenario = "jp/";
				Singleton<ResourceManager>.instance.languagePathImage =    "jp/";
			}
            else if ((SystemLanguage.English).ToString ().Equals (Lang))
		    {
				Singleton<ResourceManager>.instance.languagePathScenario = "en/";
				Singleton<ResourceManager>.instance.languagePathImage =    "en/";
			}
			else
			{
				Singleton<ResourceManager>.instance.languagePathScenario = "en/";
				Singleton<ResourceManager>.instance.languagePathImage =    "en/";
			}
            // GetExecPath returns an empty string, so the path list below is probed relative to
            // the process working directory.
            string execPath = GetExecPath();
            switch (Setting.location)
            {
                case Setting.DataLocation.WindowsLocal:
                    Debug.Log("execPath: " + execPath);
                    // If the path list file is absent, every prefix keeps its earlier value, and
                    // ReloadUtilityFiles then asks for whatever names those leave.
                    if (File.Exists(execPath + Setting.windowPath.pathList))
                    {
                        // Runs synchronously here, because location is WindowsLocal and no
                        // callback is passed.
                        string pathJson = LoadText(execPath + Setting.windowPath.pathList, null);

                        // JSON読み込み
                        Dictionary<string, object> pathList = Utility.DeserializeJson(pathJson) as Dictionary<string, object>;

                        // basePath has to be read first, because the image, script, sound and util
                        // entries are prefixed with its current value; without the key, they get
                        // no base.
                        if (pathList.ContainsKey("basePath"))
                        {
                            Singleton<ResourceManager>.instance.basePath = pathList["basePath"] as string;
                        }
                        if (pathList.ContainsKey("imagePath"))
                        {
							// For example, basePath "Data/" and imagePath "image/" give a common
							// prefix of "Data/common/image/" and a language prefix such as
							// "Data/en/image/".
							Singleton<ResourceManager>.instance.imagePathcommon =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.CommonPathImage     + pathList["imagePath"];
							Singleton<ResourceManager>.instance.imagePathlanguage = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathImage +    	pathList["imagePath"];
                        }
                        if (pathList.ContainsKey("scriptPath"))
                        {
							Singleton<ResourceManager>.instance.scriptPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + pathList["scriptPath"];
                        }
                        if (pathList.ContainsKey("soundPath"))
                        {
							Singleton<ResourceManager>.instance.soundPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathSound + pathList["soundPath"];
                        }
                        if (pathList.ContainsKey("utilPath"))
                        {
							// utilPath must be set before the next three entries, which append
							// their names to utilityPath; a missing utilPath leaves them relative
							// to the earlier value.
							Singleton<ResourceManager>.instance.utilityPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + pathList["utilPath"];
                        }
                        if (pathList.ContainsKey("defineFilename"))
                        {
                            Singleton<ResourceManager>.instance.defineFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["defineFilename"];
                        }
                        if (pathList.ContainsKey("topScriptFilename"))
                        {
                            Singleton<ResourceManager>.instance.topScriptFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["topScriptFilename"];
                        }
                        if (pathList.ContainsKey("glyphInfoFilename"))
                        {
                            Singleton<ResourceManager>.instance.glyphScriptFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["glyphInfoFilename"];
                        }

                        if (pathList.ContainsKey("firstScriptFilename"))
                        {
                            // Stored without a prefix, because LoadScript adds scriptPath when the
                            // file is requested.
                            Singleton<ResourceManager>.instance.firstScriptFilename = pathList["firstScriptFilename"] as string;
                        }
                        if (pathList.ContainsKey("firstScriptPage"))
                        {
                            // The only place in this branch that overrides the -1 sentinel, which
                            // makes HasPage true for this location.
                            Singleton<ResourceManager>.instance.page = ObnedorTools.ToInt(pathList["firstScriptPage"], 0);
                        }
                    }
                    break;
                case Setting.DataLocation.PhoneResource:
                    // Builds the same layout from fixed Setting values, for example basePath
                    // "Data/" + "en/" + scriptDir "script/" gives "Data/en/script/".
                    Singleton<ResourceManager>.instance.firstScriptFilename = Setting.phoneResourcePath.firstScriptFilename;
                    
                    Singleton<ResourceManager>.instance.basePath = Setting.phoneResourcePath.basePath;

					Singleton<ResourceManager>.instance.scriptPath =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario     + Setting.phoneResourcePath.scriptDir;
					Singleton<ResourceManager>.instance.imagePathcommon =     Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.CommonPathImage + Setting.phoneResourcePath.imageDir;
					Singleton<ResourceManager>.instance.imagePathlanguage =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathImage 			+ Setting.phoneResourcePath.imageDir;
					Singleton<ResourceManager>.instance.utilityPath =  Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + Setting.phoneResourcePath.utilityDir;


                    // The utility file names are built from utilityPath, which must already be
                    // assigned on the line above.
                    Singleton<ResourceManager>.instance.defineFilename = Singleton<ResourceManager>.instance.utilityPath + Setting.phoneResourcePath.defineFilename;
                    Singleton<ResourceManager>.instance.topScriptFilename =  Singleton<ResourceManager>.instance.utilityPath + Setting.phoneResourcePath.topScriptFilename;

                    Singleton<ResourceManager>.instance.glyphScriptFilename =  Singleton<ResourceManager>.instance.utilityPath + Setting.phoneResourcePath.glyphInfoScriptFilename;

                    Singleton<ResourceManager>.instance.soundPath =  Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathSound + Setting.phoneResourcePath.soundDir;
                    
                    break;
                case Setting.DataLocation.PhoneDownload:
                    Singleton<ResourceManager>.instance.firstScriptFilename = Setting.phoneDownloadPath.firstScriptFilename;

                    Singleton<ResourceManager>.instance.basePath = Setting.phoneDownloadPath.basePath;

					Singleton<ResourceManager>.instance.scriptPath    =     Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario    + Setting.phoneDownloadPath.scriptDir;
					Singleton<ResourceManager>.instance.imagePathcommon =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.CommonPathImage + Setting.phoneDownloadPath.imageDir;
					Singleton<ResourceManager>.instance.imagePathlanguage = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathImage + Setting.phoneDownloadPath.imageDir;
					Singleton<ResourceManager>.instance.utilityPath =       Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + Setting.phoneDownloadPath.utilityDir;

                    Singleton<ResourceManager>.instance.defineFilename =     Singleton<ResourceManager>.instance.utilityPath + Setting.phoneDownloadPath.defineFilename;
                    Singleton<ResourceManager>.instance.topScriptFilename =  Singleton<ResourceManager>.instance.utilityPath + Setting.phoneDownloadPath.topScriptFilename;
                    Singleton<ResourceManager>.instance.glyphScriptFilename =Singleton<ResourceManager>.instance.utilityPath + Setting.phoneDownloadPath.glyphInfoScriptFilename;
                    Singleton<ResourceManager>.instance.soundPath =          Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathSound + Setting.phoneDownloadPath.soundDir;
                    break;
                case Setting.DataLocation.PhoneSD:
                    // Only the sound folder is configured for SD, taken as is with no base or
                    // language segment; the other prefixes keep their earlier values.
                    Singleton<ResourceManager>.instance.soundPath = Setting.phoneSDPath.soundDir;
                    break;
                case Setting.DataLocation.StreamingAssets:
                    Singleton<ResourceManager>.instance.firstScriptFilename = Setting.streamingAssetsPath.firstScriptFilename;

                    Singleton<ResourceManager>.instance.basePath = Setting.streamingAssetsPath.basePath;

					Singleton<ResourceManager>.instance.scriptPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario     + Setting.streamingAssetsPath.scriptDir;
					Singleton<ResourceManager>.instance.imagePathcommon =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.CommonPathImage + Setting.streamingAssetsPath.imageDir;
					Singleton<ResourceManager>.instance.imagePathlanguage = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathImage + Setting.streamingAssetsPath.imageDir;
					Singleton<ResourceManager>.instance.utilityPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + Setting.streamingAssetsPath.utilityDir;

                    Singleton<ResourceManager>.instance.defineFilename =     Singleton<ResourceManager>.instance.utilityPath + Setting.streamingAssetsPath.defineFilename;
                    Singleton<ResourceManager>.instance.topScriptFilename =  Singleton<ResourceManager>.instance.utilityPath + Setting.streamingAssetsPath.topScriptFilename;
                    Singleton<ResourceManager>.instance.glyphScriptFilename =Singleton<ResourceManager>.instance.utilityPath + Setting.streamingAssetsPath.glyphInfoScriptFilename;
                    Singleton<ResourceManager>.instance.soundPath =          Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathSound + Setting.streamingAssetsPath.soundDir;

                    Debug.Log("execPath: " + execPath);
                    // An optional path list next to the executable overrides the StreamingAssets
                    // defaults, using the same key handling as the WindowsLocal branch.
                    if(!string.IsNullOrEmpty(execPath) && File.Exists(execPath + Setting.windowPath.pathList)){

                        // Location is switched to WindowsLocal for the read so that LoadText reads
                        // the file synchronously instead of queuing it through
                        // StreamingAssetsLoader.
                        Setting.location = Setting.DataLocation.WindowsLocal;

                        string pathJson = LoadText(execPath + Setting.windowPath.pathList, null);
                        
                        // Restored at once, so the later path building and every later load run as
                        // StreamingAssets again.
                        Setting.location = Setting.DataLocation.StreamingAssets;

                        // JSON読み込み
                        Dictionary<string, object> pathList = Utility.DeserializeJson(pathJson) as Dictionary<string, object>;
                        
                        if (pathList.ContainsKey("basePath"))
                        {
                            Singleton<ResourceManager>.instance.basePath = pathList["basePath"] as string;
                        }
                        if (pathList.ContainsKey("imagePath"))
                        {
							Singleton<ResourceManager>.instance.imagePathcommon =   Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.CommonPathImage     + pathList["imagePath"];
							Singleton<ResourceManager>.instance.imagePathlanguage = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathImage +    	pathList["imagePath"];
                        }
                        if (pathList.ContainsKey("scriptPath"))
                        {
							Singleton<ResourceManager>.instance.scriptPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + pathList["scriptPath"];
                        }
                        if (pathList.ContainsKey("soundPath"))
                        {
							Singleton<ResourceManager>.instance.soundPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathSound + pathList["soundPath"];
                        }
                        if (pathList.ContainsKey("utilPath"))
                        {
							Singleton<ResourceManager>.instance.utilityPath = Singleton<ResourceManager>.instance.basePath + Singleton<ResourceManager>.instance.languagePathScenario + pathList["utilPath"];
                        }
                        if (pathList.ContainsKey("defineFilename"))
                        {
                            Singleton<ResourceManager>.instance.defineFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["defineFilename"];
                        }
                        if (pathList.ContainsKey("topScriptFilename"))
                        {
                            Singleton<ResourceManager>.instance.topScriptFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["topScriptFilename"];
                        }
                        if (pathList.ContainsKey("glyphInfoFilename"))
                        {
                            Singleton<ResourceManager>.instance.glyphScriptFilename = Singleton<ResourceManager>.instance.utilityPath + pathList["glyphInfoFilename"];
                        }
                        
                        if (pathList.ContainsKey("firstScriptFilename"))
                        {
                            Singleton<ResourceManager>.instance.firstScriptFilename = pathList["firstScriptFilename"] as string;
                        }
                        if (pathList.ContainsKey("firstScriptPage"))
                        {
                            Singleton<ResourceManager>.instance.page = ObnedorTools.ToInt(pathList["firstScriptPage"], 0);
                        }
                    }
                    break;
                default:
                    // Unlisted locations configure only a sound folder.
                    Singleton<ResourceManager>.instance.soundPath = "Sound/";
                    break;
            }

            // Runs last, because it reads defineFilename, topScriptFilename and
            // glyphScriptFilename as built above.
            ReloadUtilityFiles(callback);
        }

        /// <summary>
        /// Loads the three utility files with LoadText; callback is attached only to the glyph
        /// load. Under synchronous locations the three handlers run in order before LoadText
        /// returns, so define and top are set first. Under queued locations, whether they are ready
        /// depends on the loader finishing requests in the order they were queued.
        /// </summary>
        private static void ReloadUtilityFiles(Action callback){
            ResourceManager.LoadText(Singleton<ResourceManager>.instance.defineFilename, delegate(string define) {
                // Backslashes become forward slashes, so paths written inside these scripts work
                // under any separator convention.
                Singleton<ResourceManager>.instance.defineString = define.Replace("\\", "/");
            });

            ResourceManager.LoadText(Singleton<ResourceManager>.instance.topScriptFilename, delegate(string top) {
                Singleton<ResourceManager>.instance.topScript = top.Replace("\\", "/");
            });
            ResourceManager.LoadText(Singleton<ResourceManager>.instance.glyphScriptFilename, delegate(string glyph) {
                Singleton<ResourceManager>.instance.glyphScript = glyph.Replace("\\", "/");
                // The single completion signal for Initialize; under PhoneSD or unlisted
                // locations, LoadText passes an empty string, so the scripts stay empty but
                // callback still fires.
                callback();
            });
        }

        /// <summary>
        /// These getters return empty strings until the matching ReloadUtilityFiles handler has
        /// run.
        /// </summary>
        public static string GetDefine()
        {
            return Singleton<ResourceManager>.instance.defineString;
        }
        public static string GetTopScript()
        {
            return Singleton<ResourceManager>.instance.topScript;
        }
        public static string GetGlyphInfoScript()
        {
            return Singleton<ResourceManager>.instance.glyphScript;
        }
        /// <summary>
        /// The bare name from the path list or Setting, or from SetFirstScriptFilename; LoadScript
        /// prepends scriptPath.
        /// </summary>
        public static string GetFirstScriptFilename()
        {
            return Singleton<ResourceManager>.instance.firstScriptFilename;
        }
        public static void SetFirstScriptFilename(string filename)
        {
            Singleton<ResourceManager>.instance.firstScriptFilename = filename;
        }
        /// <summary>
        /// For example, id 3 gives "chapter3_flow.txt" here and "flowchart3titleatlas" from
        /// GetFlowchartTitleFilename.
        /// </summary>
        public static string GetFlowchartFilename(int id)
        {
            return string.Format(Singleton<ResourceManager>.instance.flowchartFilename, id);
        }
        public static string GetFlowchartTitleFilename(int id)
        {
            return string.Format(Singleton<ResourceManager>.instance.flowchartTitleFilename, id);
        }
        public static string GetEndlistFilename()
        {
            return Singleton<ResourceManager>.instance.endlistFilename;
        }
        /// <summary>
        /// Prefix for LoadSound; under PhoneSD it is the raw SD sound folder.
        /// </summary>
        public static string GetSoundPath()
        {
            return Singleton<ResourceManager>.instance.soundPath;
        }
        /// <summary>
        ///  テクスチャ取得要求
        /// </summary>
        /// <param name="fn">ファイル名。ファイルまでの絶対パスは不要</param>
        public static void LoadTextureQueue(string fn, Action<Texture> callback)
        {
            // 現在使用していないアセットの参照をクリアする 
            Resources.UnloadUnusedAssets();
            // GC実行                                     
            GC.Collect();

            // These placeholders are what the callback receives under PhoneSD and unlisted
            // locations, where the switch loads nothing.
            Texture retTexture = new Texture();
            Texture2D ret = new Texture2D(0, 0);
            
            // The language folder is tried first, and the common folder is used only when this
            // path is not found.
            string path = Singleton<ResourceManager>.instance.imagePathlanguage + fn;
            
            // The language folder is looked for where the location reads from: the download root
            // for downloads, Resources for resources, and the path itself otherwise.
            string fullpath = path;
            //common以下にあるかどうかを判定
            
            if (Setting.location == Setting.DataLocation.PhoneDownload) {
                // For example, root "<root>" and path "Data/en/image/bg.png" give
                // "<root>/Data/en/image/bg.unity3d", which is the bundle file whose existence
                // decides the fallback.
                fullpath = AbsoluteResourceRootPath + "/" + path;
                //unity3d
                
                int external_lastIndexOf = fullpath.LastIndexOf ('.');

                if (external_lastIndexOf != -1) {

                    fullpath = fullpath.Substring (0, external_lastIndexOf) + ".unity3d";
                }
            }
            
            
            // The PhoneResource probe loads through Resources with the extension stripped; any
            // other location checks fullpath on disk, and fullpath equals path except under
            // PhoneDownload.
            if (Setting.location == Setting.DataLocation.PhoneResource ? LoadFromResources<UnityEngine.Object>(path) == null : !File.Exists(fullpath))
            {
                path = Singleton<ResourceManager>.instance.imagePathcommon + fn;
            }
            
            Debugger.Log("load texture queue. filename is", path);
            switch (Setting.location)
            {
                case Setting.DataLocation.WindowsLocal:
                    if (File.Exists(path))
                    {
                        byte[] bytes = File.ReadAllBytes(path);
                        // LoadImage resizes the 0x0 texture to the decoded image size, so the
                        // starting dimensions do not matter.
                        ret.LoadImage(bytes);
                        retTexture = ret;
                        retTexture.wrapMode = TextureWrapMode.Clamp;
                        // Every texture loaded from disk or bytes is clamped, and only .png files
                        // switch to point filtering; other formats keep the default filter.
                        if (path.EndsWith(".png"))
                        {
                            retTexture.filterMode = FilterMode.Point;
                        }
                    }
                    else
                    {
                        retTexture = null;
                        Debugger.Log("texture file not found");
                    }
                    break;
                case Setting.DataLocation.PhoneResource:
                    // A texture asset is preferred; a TextAsset holding encoded image bytes is the
                    // fallback, and if neither exists the callback receives null.
                    retTexture = LoadFromResources<Texture>(path);
                    if (retTexture == null)
                    {
                        TextAsset textAsset = LoadFromResources<TextAsset>(path);
                        if (textAsset == null)
                        {
                            Debugger.Log("texture file not found");
                            
                        }
                        else
                        {
                            // Decodes the bytes into a fresh ARGB32 texture without mipmaps.
                            ret = new Texture2D(0, 0, TextureFormat.ARGB32, false);
                            ret.LoadImage(textAsset.bytes);
                            retTexture = ret;
                            retTexture.wrapMode = TextureWrapMode.Clamp;
                            if (path.EndsWith(".png"))
                            {
                                retTexture.filterMode = FilterMode.Point;
                            }
                            Debugger.Log("load texture from bytes data", path);
                        }
                    }
                    else
                    {
                        Debugger.Log("load texture", path);
                    }
                    break;
                case Setting.DataLocation.PhoneSD:
                    break;
                case Setting.DataLocation.PhoneDownload:
                    
                    int lastIndexOf = path.LastIndexOf ('.');
                    
                    // Computed before the extension is cut off below, so .bytes and .jpg are still
                    // visible; "bg.jpg" queues "bg" with isBytes true.
                    bool isBytes = path.EndsWith (".bytes") || path.EndsWith (".jpg");
                    if (lastIndexOf != -1) {
                        path = path.Substring (0, lastIndexOf);
                    }
                    
                    // Queues the relative path without the storage root that was used for the
                    // existence check; the callback goes to AssetBundleLoader and is not called
                    // here.
                    AssetBundleLoader.Queue (path, callback, isBytes);
                    return;
                default:
                    break;
            }
            
            // Synchronous paths deliver the result before the method returns, with null for a
            // missing file under WindowsLocal and PhoneResource.
            if (callback != null)
            {
                callback(retTexture);
            }
        }
        
        /// <summary>
        /// Returns text immediately for WindowsLocal and PhoneResource, and also passes it to
        /// callback. For PhoneDownload and StreamingAssets it queues the request and returns an
        /// empty string without touching ReturnTextBuffer. Under PhoneSD and unlisted locations it
        /// yields an empty string through both routes.
        /// </summary>
        public static string LoadText(string filename, Action<string> callback)
        {
            // 現在使用していないアセットの参照をクリアする 
            Resources.UnloadUnusedAssets();
            // GC実行                                     
            GC.Collect();
            
            
            Debugger.Log("load text. filename is", filename);
            
            int lastIndexOf;
            string ret = string.Empty;
            switch (Setting.location)
            {
                case Setting.DataLocation.WindowsLocal:
                    // A missing file becomes an empty string plus a "File Not Found!" notice in
                    // TextVRAM, so callers never receive null.
                    ret = ObnedorResourceTools.ReadTextFile(filename);
                    
                    if (ret == null)
                    {
                        ret = string.Empty;
                        Debugger.Log("text file not found!", filename);
                        TextVRAM.addText("File Not Found!");
                        TextVRAM.addText(filename);
                    }
                    break;
                case Setting.DataLocation.PhoneResource:
                    LoadTextFilename = filename;
                    // Resources names carry no extension, so "script/a.txt" is looked up as
                    // "script/a".
                    lastIndexOf = filename.LastIndexOf('.');
                    if (lastIndexOf != -1)
                    {
                        filename = filename.Substring(0, lastIndexOf);
                    }
                    ret = ObnedorResourceTools.LoadResourceText(filename);
                    if (ret == null)
                    {
                        Debugger.Log("text file not found!", filename);
                        TextVRAM.addText("File Not Found!");
                        TextVRAM.addText(filename);
                        ret = string.Empty;
                    }
                    else
                    {
                        Debugger.Log("text file is", ret);
                    }
                    
                    break;
                case Setting.DataLocation.PhoneDownload:
                    LoadTextFilename = filename;
                    lastIndexOf = filename.LastIndexOf('.');
                    if (lastIndexOf != -1)
                    {
                        filename = filename.Substring(0, lastIndexOf);
                    }
                    // The callback fires only when the bundle loader finishes; the empty return
                    // value here is not the file content.
                    AssetBundleLoader.Queue(filename, callback);                    
                    return string.Empty;
                case Setting.DataLocation.PhoneSD:
                    break;
                case Setting.DataLocation.StreamingAssets:
                    // Unlike the other queued branch, the extension is kept and LoadTextFilename
                    // is not updated.
                    StreamingAssetsLoader.Queue(filename, callback);
                    return string.Empty;
                default:
                    break;
            }
            
            // 0229 windowsの場合改行コードがCRLFなのを修正する
            ReturnTextBuffer = ret.Replace("\r\n", "\n");
            
            // Reached only by synchronous branches, so the callback runs before the method
            // returns.
            if (callback != null)
            {
                callback(ReturnTextBuffer);
            }
            
            return ReturnTextBuffer;
        }

        /// <summary>
        /// Always queues through AssetBundleLoader whatever Setting.location is, with the extension
        /// stripped after LoadTextFilename records the full name.
        /// </summary>
        public static string LoadTextDownload(string filename, Action<string> callback)
        {
            // 現在使用していないアセットの参照をクリアする 
            Resources.UnloadUnusedAssets();
            // GC実行                                     
            GC.Collect();


            Debugger.Log("load text. filename is", filename);

            LoadTextFilename = filename;
            int lastIndexOf = filename.LastIndexOf('.');
            if (lastIndexOf != -1)
            {
                filename = filename.Substring(0, lastIndexOf);
            }
            AssetBundleLoader.Queue(filename, callback);                    
            return string.Empty;
        }


        /// <summary>
        /// Atlas counterpart of LoadTextDownload: it records LoadAtlasFilename, strips the
        /// extension, and always queues the request through AssetBundleLoader.
        /// </summary>
        public static string LoadAtlasDownload(string filename, Action<UIAtlas> callback)
        {
            // 現在使用していないアセットの参照をクリアする 
            Resources.UnloadUnusedAssets();
            // GC実行                                     
            GC.Collect();


            Debugger.Log("load text. filename is", filename);

            LoadAtlasFilename = filename;
            int lastIndexOf = filename.LastIndexOf('.');
            if (lastIndexOf != -1)
            {
                filename = filename.Substring(0, lastIndexOf);
            }
            AssetBundleLoader.Queue(filename, callback);                    
            return string.Empty;
        }


        public static string LoadScript(string filename, Action<string> callback)
        {
            // For synchronous locations, ReturnTextBuffer now holds this script; for queued ones
            // it still holds the previous synchronous result.
            LoadText(Singleton<ResourceManager>.instance.scriptPath + filename, callback);
            return ReturnTextBuffer;
        }
        
        /// <summary>
        /// Passes filename through without any path prefix; the returned buffer is never updated by
        /// LoadTextDownload, so the content arrives only through callback.
        /// </summary>
        public static string LoadFlowchart(string filename, Action<string> callback)
        {
            LoadTextDownload(filename, callback);
            return ReturnTextBuffer;
        }
        /// <summary>
        /// The returned string is ReturnTextBuffer from an earlier text load; the atlas itself
        /// reaches only the callback.
        /// </summary>
        public static string LoadFlowchartTitle(string filename, Action<UIAtlas> callback)
        {
            LoadAtlasDownload(filename, callback);
            return ReturnTextBuffer;
        }

        /// <summary>
        /// The ending list is loaded exactly like a flowchart, through the download bundle path.
        /// </summary>
        public static string LoadEndinglist(string filename, Action<string> callback)
        {
            return LoadFlowchart(filename, callback);
        }
        
        public static AudioClip LoadSound(string fn)
        {
            // This placeholder is replaced by every branch below, so a failed lookup yields null
            // rather than an empty clip.
            AudioClip ret = new AudioClip();
            string path = Singleton<ResourceManager>.instance.soundPath + fn;
            switch (Setting.location)
            {
                case Setting.DataLocation.WindowsLocal:
                    ret = ObnedorResourceTools.ReadAudioClip(path);
                    break;
                // Every location except WindowsLocal, SD included, reads sounds through Resources
                // with the extension stripped.
                case Setting.DataLocation.PhoneResource:
                case Setting.DataLocation.PhoneSD:
                case Setting.DataLocation.PhoneDownload:
                default:
                    ret = LoadFromResources<AudioClip>(path);
                    break;
            }
            if (ret == null)
            {
                Debugger.Log("file not found", path);
            }
            ReturnAudioClip = ret;
            return ReturnAudioClip;
        }
        
        /// <summary>
        /// True only when the location is WindowsLocal, PhoneResource or StreamingAssets and page
        /// differs from -1.
        /// </summary>
        public static bool HasPage()
        {
            if ((Setting.location == Setting.DataLocation.WindowsLocal)
                || Setting.location == Setting.DataLocation.PhoneResource
                || Setting.location == Setting.DataLocation.StreamingAssets)
            {
                if (Singleton<ResourceManager>.instance.page != DEFAULT_PAGE_INDEX)
                {
                    return true;
                }
            }
            return false;
        }
        
        public static int GetPage()
        {
            if ((Setting.location == Setting.DataLocation.WindowsLocal)
                || Setting.location == Setting.DataLocation.PhoneResource
                || Setting.location == Setting.DataLocation.StreamingAssets)
            {
                // Can return -1 for these locations when no page was configured; all other
                // locations always get 0.
                return Singleton<ResourceManager>.instance.page;
            }
            return 0;
        }
        
        public static void SetPage(int page)
        {
            // Silently ignored outside WindowsLocal, so other locations keep the page from
            // Initialize.
            if (Setting.location == Setting.DataLocation.WindowsLocal)
            {
                Singleton<ResourceManager>.instance.page = page;
            }
        }
        
        public static string GetExecPath()
        {
            // Every caller appends a file name to this, so the result is a path relative to the
            // working directory.
            return string.Empty;
        }
        
        /// <summary>
        /// Resources以下からファイルを検索して読み込む
        /// </summary>
        /// <param name="filename">filename: フォルダ階層込みでファイル名。カレントをResourcesとする</param>
        /// <returns>objectを返却</returns>
        private static T LoadFromResources<T>(string filename) where T : UnityEngine.Object
        {
            // The cut is at the last dot anywhere in the string, folders included, for example
            // "Data/en/image/bg.png" becomes "Data/en/image/bg".
            int lastIndexOf = filename.LastIndexOf('.');
            if (lastIndexOf != -1)
            {
                filename = filename.Substring(0, lastIndexOf);
            }
            // Resources.Load returns null when nothing is found, and the "as T" cast also yields
            // null if the asset has another type.
            return Resources.Load(filename, typeof(T)) as T;
        }
        
        
        
        
        
        /** PC用ファイルパス諸々処理 **/
        private static int getLastSeparator(string fullpath)
        {
            // Treats both '/' and ':' as separators and takes whichever is later. For
            // "C:/data/a.txt" the slash at 7 wins, giving path "C:/data" and file name "a.txt".
            // With neither present, the result is -1.
            int slash = fullpath.LastIndexOf("/");
            int colon = fullpath.LastIndexOf(":");
            int ret = 0;
            if (slash > colon)
            {
                ret = slash;
            }
            else
            {
                ret = colon;
            }
            return ret;
        }
        
        private static string getPathFromFullpath(string fullpath)
        {
            // With no separator, Substring(0, -1) throws ArgumentOutOfRangeException.
            return fullpath.Substring(0, getLastSeparator(fullpath));
        }
        
        private static string getFilenameFromFullpath(string fullpath)
        {
            // With no separator, the index is -1 + 1 = 0, so the whole string is the file name.
            return fullpath.Substring(getLastSeparator(fullpath) + 1);
        }
    }
}
