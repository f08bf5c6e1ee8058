/*
 * Runs a scenario engine as a Unity singleton component. Initialize sets a default language and
 * prepares settings, layers and save data, then loads resources asynchronously and marks the
 * engine initialized before calling the caller's callback. StartEngine applies language-based text
 * options to the actor and hands it a parser, and from then on Update advances the actor each
 * frame. Exceptions from Initialize or Update go through CheckExceptionAndDo to TellException,
 * which logs them, halts updates and notifies an optional listener component.
 */
using System;
using UnityEngine;

namespace ScenarioEngine
{
	// advネームスペースは既に存在するので名前が被らないように終わるまではNをつける
	public class ScenarioEngine : Singleton<ScenarioEngine> {
		[SerializeField]
		private History _history;
		public Actor actor { get; private set; }
		public History history { get { return _history; } }
		public bool hasInitialized { get; private set; }
		public bool hasStarted { get; private set; }

		public delegate void OnDestroyDelegate();
		public OnDestroyDelegate onDestroy;

		private SaveDataListener _saveDataListener;
		private ExternalCommandListener _externalCommandListener;
		private ExceptionListener _exceptionListener;
		private FileWriteControlListener _fileWriteControlListener;
		private SaveFinishedListener _saveFinishedListener;

		/// <summary>
		/// Set by TellException and never cleared here, so Update stays halted for the rest of this
		/// component's life.
		/// </summary>
		private bool isException = false;

		private string _Language = string.Empty;
		private bool _autosave = true;
		private bool _alreadyread = true;

		public static SaveDataListener saveDataListener {
			get { return instance._saveDataListener; }
		}
		public static ExternalCommandListener externalCommandListener {
			get { return instance._externalCommandListener; }
		}
		public static ExceptionListener exceptionListener {
			get { return instance._exceptionListener; }
		}
		public static FileWriteControlListener fileWriteControlListener {
			get { return instance._fileWriteControlListener; }
		}
		public static SaveFinishedListener saveFinishedListener {
			get { return instance._saveFinishedListener; }
		}

		public string Language {
			get { return instance._Language; }
			set { instance._Language = value; }
		}
		public bool isAutoSave {
			get { return instance._autosave; }
			set { instance._autosave = value; }
		}
		public bool isAlreadyRead {
			get { return instance._alreadyread; }
			set { instance._alreadyread = value; }
		}

		#region public methods

		/// <summary>
		/// hasInitialized turns true only inside the ResourceManager callback, so calling
		/// StartEngine before that callback runs reports an error instead of starting.
		/// </summary>
		public void Initialize(string saveNamespace, string saveDataJsonString, Action callback)
		{
			if(string.IsNullOrEmpty(instance.Language))
			{
				instance.Language = SystemLanguage.Japanese.ToString();
			}
			CheckExceptionAndDo(delegate(){
				Setting.Initialize();
				LayerManager.Initalize();
				SaveData.Initialize(saveNamespace, saveDataJsonString);
				ResourceManager.Initialize(delegate() {
					LayerManager.LoadImages();
					// Awake or SetLoadingFinishCallback may already have made the actor; reusing
					// it keeps a callback registered earlier.
					if(actor == null)
					{
						actor = new Actor();
					}
					actor.SetProportionalFont(Setting.LoadGlyphInfo());
					hasInitialized = true;
					if(history != null)
					{
						history.Initialize();
					}
					if(callback != null)
					{
						callback();
					}
				});
				// Moves the engine left by half the width and up by half the height, e.g. 1280 by
				// 720 gives (-640, 360, 0).
				transform.localPosition = new Vector3(Setting.width / 2 * -1, Setting.height / 2, 0f	);
				Screen.orientation = Setting.orientation == Setting.Orientation.Landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
				// These handlers run in OnDestroy; each Initialize call adds them once more.
				onDestroy += Character.GetScenarioEngineDestroyDelegate();
				onDestroy += ResourcePoolManager.GetScenarioEngineDestroyDelegate();
			});
		}

		public void StartEngine(Parser p)
		{
			if(!hasInitialized)
			{
				TellException(new ScenarioEngineException("you must initialize ScenarioEngine!"));
				return;
			}
			else if(p == null)
			{
				TellException(new ScenarioEngineException("Parser is null"));
				return;
			}
			// "English" turns on both proportional font and word hyphenation; "Japanese" and any
			// other language turn both off.
			actor.SetProportionalFont(IsProportionalFont());
			actor.SetHyphenationForWord(IsHyphenationForWord());
			actor.Start(p, _autosave, _alreadyread);
			hasStarted = true;
		}

		/// <summary>
		/// Usable before Initialize: the actor is created if needed so the callback is kept.
		/// </summary>
		public void SetLoadingFinishCallback(Action callback)
		{
			if(actor == null)
			{
				actor = new Actor();
			}
			actor.SetLoadingFinishCallback(callback);
		}

		#endregion

		#region life cycle

		protected override void Awake()
		{
			base.Awake();
			_saveDataListener = GetComponent<SaveDataListener>();
			_externalCommandListener = GetComponent<ExternalCommandListener>();
			_exceptionListener = GetComponent<ExceptionListener>();
			_fileWriteControlListener = GetComponent<FileWriteControlListener>();
			_saveFinishedListener = GetComponent<SaveFinishedListener>();
			if(actor == null)
			{
				actor = new Actor();
			}
		}

		void Update () {
			// Skips every frame until both initialization and start are done, and after any error.
			if(!hasInitialized || !hasStarted || isException)
			{
				return;
			}
			CheckExceptionAndDo(delegate() {
				actor.Update();
			});
		}

		#endregion

		/// <summary>
		/// Both branches end in TellException; the general one keeps only the message.
		/// </summary>
		private void CheckExceptionAndDo(Action action)
		{
			try
			{
				action();
			}catch(ScenarioEngineException e){
				TellException(e);
			}catch(Exception e){
				TellException(e);
			}
		}

		void OnDestroy()
		{
			if(onDestroy != null)
			{
				onDestroy();
			}
			// Cleared after invoking, so no handler stays attached.
			onDestroy = null;
			Debugger.Log("Scenario Engine destroyed!");
		}

		void TellException(ScenarioEngineException e)
		{
			Debugger.Log("Scenario engine error!", e.Message);
			Debugger.Log("error stack trace is", e.StackTrace);
			isException = true;
			if(_exceptionListener != null)
			{
				_exceptionListener.OnException(e);
			}
		}

		void TellException(Exception e)
		{
			// The wrapped exception is never thrown, so the stack trace logged for it is empty.
			TellException(new ScenarioEngineException(e.Message));
		}

		/// <summary>
		/// systemMemorySize is in megabytes, so 2048 gives 2147483648 bytes; pooling is allowed
		/// while total memory minus the used heap is at least 134217728 bytes.
		/// </summary>
		public static bool IsResourcePoolPossible()
		{
			uint usedHeap = Profiler.usedHeapSize;
			long totalMemory = (long)SystemInfo.systemMemorySize * 1024 * 1024;
			long remainedMemory = totalMemory - usedHeap;
			if(remainedMemory < 134217728f)	// 128MB以下は切る。
			{
				return false;
			}
			return true;
		}

		private bool IsProportionalFont()
		{
			switch (instance.Language)
			{
			case "Japanese":
				return false;
			case "English":
				return true;
			default:
				return false;
			}
		}
		private bool IsHyphenationForWord()
		{
			switch (instance.Language)
			{
			case "Japanese":
				return false;
			case "English":
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Reflects the actor's current setting, which matches the language only after StartEngine;
		/// false with no actor.
		/// </summary>
		public bool IsCurrentProportionalFont()
		{
			if(actor == null)
			{
				return false;
			}
			return actor.IsProportionalFont();
		}
		public bool IsCurrentHyphenationForWord()
		{
			if(actor == null)
			{
				return false;
			}
			return actor.IsHyphenationForWord();
		}
	}

	public class ScenarioEngineException : Exception
	{
		public ScenarioEngineException()
		{}
		public ScenarioEngineException(string message) : base(message)
		{}
		public ScenarioEngineException(string message, Exception inner) : base(message, inner)
		{}
	}
}
