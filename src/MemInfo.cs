/*
 * Draws a debug overlay of memory meters along the bottom-right of the screen and an FPS label at
 * the top-left. Start builds the GUI styles and precomputes eight meter rectangles from the screen
 * size. OnGUI re-reads the memory figures at most once every half second of real time. It then
 * draws one meter per available figure, filling slots from the right. Update keeps a smoothed
 * frame time that DrawFPS turns into a coloured label, and the object survives scene loads so the
 * overlay keeps reporting across them.
 */
using UnityEngine;

public class MemInfo : MonoBehaviour
{
	/// <summary>
	/// Limits are in kilobytes, because the meters divide byte counts by kbFactor before comparing;
	/// for example 140 * 1024 KB is 140 MB of textures.
	/// </summary>
	private const int _limitTextures = 140 * 1024;
	private const int _limitSound = 8 * 1024;
	private const int _limitHeap = 32 * 1024;
	private const int _limitUsed = 260 * 1024;

	private int _xRes;
	private int _yRes;

	private Texture2D _guiTex; 
	private Texture2D _guiTexRed;
	private Texture2D _guiTexGreen;
	
	/// <summary>
	/// Real-time moment after which OnGUI next re-reads memory; each refresh moves it half a second
	/// past the current time.
	/// </summary>
	private float _timeToRefresh = 0;	
	private const float _refreshIntervalSec = 0.5f; 	

	/// <summary>
	/// Slots reserved for meters; OnGUI draws at most five of them.
	/// </summary>
	private const int _metersCount = 8;
	private const int _fontLinesInScreenHeight = 40;
	private const int _textBoxWidthChars = 7;
	private const int _textBoxHeightMargin = 4;
	private const int _widthMarginChars = 2; 
	private const int _indicatorWidthChars = 1;
	
	private int _totalMeterWidth;
	private MeterBox[] _meters = new MeterBox[_metersCount];
	
	private int _memSnd = 0;
	private int _memTex = 0;
	/// <summary>
	/// A value of -1 marks a figure as unavailable, and OnGUI then skips its meter; texture and
	/// sound start at 0 because their meters are always drawn.
	/// </summary>
	private int _memHeap = -1;
	private int _memGC = -1;
	private int _memTotal = -1;
	private int _memFree = -1;

	/// <summary>
	/// Screen rectangles for one slot: the value text and the coloured square to its left.
	/// </summary>
	private struct MeterBox
	{
		public Rect textBox;
		public Rect indicatorBox;
	}
	
	private GUIStyle _guiStyle = new GUIStyle();
	private GUIStyle _guiStyleRed = new GUIStyle();
	private GUIStyle _guiStyleGreen = new GUIStyle();

	private float deltaTime = 0.0f;
	private float fps = 0;

	public void Start()
	{
		DontDestroyOnLoad(gameObject);

		// Set up textures to paint GUI boxes in colours
		_guiTex = new Texture2D(1, 1);
		_guiTexRed = new Texture2D(1, 1);
		_guiTexGreen = new Texture2D(1, 1);
		
		_xRes = Screen.width;
		_yRes = Screen.height;
		// Integer division happens before conversion to float, so a 1080-pixel screen gives
		// exactly 27.
		float margin = _yRes / _fontLinesInScreenHeight;
		
		_guiTex.SetPixel(0, 0, Color.black);
		_guiTex.Apply();
		_guiTexRed.SetPixel(0, 0, Color.red);
		_guiTexRed.Apply();
		_guiTexGreen.SetPixel(0, 0, Color.green);
		_guiTexGreen.Apply();
		_guiStyleRed.normal.background = _guiTexRed;
		_guiStyleGreen.normal.background = _guiTexGreen;
		_guiStyle.normal.background = _guiTex;
		_guiStyle.normal.textColor = Color.white;

		// Set up fonts
		_guiStyle.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		_guiStyle.fontSize = _yRes / _fontLinesInScreenHeight;
		_guiStyle.alignment = TextAnchor.MiddleCenter;
		
		// We calculate the meter boxes positions from font width and height
		float charwidth = _guiStyle.fontSize;	
		float textboxW = charwidth * _textBoxWidthChars;	
		float textboxh = _guiStyle.fontSize + _textBoxHeightMargin; 
		float indicatorW = charwidth * _indicatorWidthChars;
		// Glyphs are treated as square, one font size wide. At 1920x1080 the font size is 27, so
		// textboxW is 189, textboxh is 31, indicatorW is 27 and the slot stride is 189 + 27 + 54 =
		// 270.
		_totalMeterWidth = (int)(textboxW + indicatorW + (_widthMarginChars * charwidth));
		for (int i = 0; i < _metersCount; ++i)
		{
			// Coordinates of meter box: right to left, bottom to top
			_meters[i].textBox.xMin = (_xRes - margin) - textboxW - (_totalMeterWidth * i); 
			// Every slot sits on the same row, one margin above the bottom edge, for example at y
			// 1022 on a 1080-high screen.
			_meters[i].textBox.yMin = (_yRes - margin) - textboxh;
			_meters[i].textBox.xMax = _meters[i].textBox.xMin + textboxW;
			_meters[i].textBox.yMax = _meters[i].textBox.yMin + textboxh;
			// Indicator boxes placed to left of meter boxes
			_meters[i].indicatorBox.xMin = _meters[i].textBox.xMin - indicatorW;
			_meters[i].indicatorBox.yMin = _meters[i].textBox.yMin;
			_meters[i].indicatorBox.xMax = _meters[i].textBox.xMin;
			_meters[i].indicatorBox.yMax = _meters[i].textBox.yMax;
		}
	}
	
	public void OnGUI()
	{
		const int kbFactor = 1024;

		// Refresh these only every 0.5 second (this is an expensive calculation)
		if (Singleton.TimeMachine.totalTimeReal > _timeToRefresh)
		{
			_timeToRefresh = Singleton.TimeMachine.totalTimeReal + _refreshIntervalSec;

			// Get all texture usage
			_memTex = 0;
			// FindObjectsOfTypeAll also returns loaded assets and inactive objects, so this sums
			// every texture in memory, not just those in the scene.
			Texture[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
			foreach (Texture t in textures)
				_memTex += UnityEngine.Profiling.Profiler.GetRuntimeMemorySize(t);

			// Get all sound usage
			_memSnd = 0;
			AudioClip[] samples = Resources.FindObjectsOfTypeAll(typeof(AudioClip)) as AudioClip[];
			foreach (AudioClip s in samples)
				_memSnd += UnityEngine.Profiling.Profiler.GetRuntimeMemorySize(s);

			_memHeap = GetMemoryHeap();
			_memGC = GetMemoryGC();
			_memTotal = GetMemoryTotal();
			_memFree = GetMemoryFree();
		}

		// Display these, return the next indicator index (from right to left)
		int iMeter = 0;

		// GetMemoryFree and GetMemoryTotal return -1, so these two meters are skipped and Heap
		// takes slot 0.
		if (_memFree >= 0)
			DrawMeter(iMeter++, "Free:", _memFree / kbFactor, 0);
		if (_memTotal >= 0)
			DrawMeter(iMeter++, "Sum:", _memTotal / kbFactor, _limitUsed);
		if (_memGC >= 0 && _memHeap >= 0)
			DrawMeter(iMeter++, "Heap:", (_memHeap + _memGC) / kbFactor, _limitHeap);

		DrawMeter(iMeter++, "Tex:", _memTex / kbFactor, _limitTextures);
		DrawMeter(iMeter++, "Snd:", _memSnd / kbFactor, _limitSound);
		
		DrawFPS();
	}

	private void DrawMeter(int indexFromRight, string prefix, int memUsed, int memLimit)
	{
		GUI.Box(_meters[indexFromRight].textBox, prefix + " " + memUsed, _guiStyle);
		// A limit of 0 means no indicator, which is how the Free meter is drawn.
		if (memLimit > 0)
		{
			// Reaching the limit exactly already turns the square red.
			bool bRed = memUsed >= memLimit;
			GUI.Box(_meters[indexFromRight].indicatorBox, string.Empty, bRed ? _guiStyleRed : _guiStyleGreen);
		}
	}


	void Update()
	{
		deltaTime += Singleton.TimeMachine.deltaTimeReal;
		// Halving the running sum each frame blends the new frame time 50/50 with the previous
		// average; for example 0.02 and 0.03 give 0.025, which is 40 FPS.
		deltaTime /= 2;
		fps = (1.0f/deltaTime);
	}

	void DrawFPS()
	{
		string text = string.Format("{0:F2} FPS", fps);

		if(fps < 20)
		{
			GUI.color = Color.red;
		}
		else if(fps < 40)
		{
			GUI.color = Color.yellow;
		}
		else
		{
			GUI.color = Color.green;
		}

		GUI.Label(new Rect(30, 10, 100, 100), text);
		// Restores white so GUI drawn afterwards is not tinted.
		GUI.color = Color.white;
	}

	private static int GetMemoryHeap()
	{
		return (int)UnityEngine.Profiling.Profiler.usedHeapSize;
	}
	private static int GetMemoryGC()
	{
		return (int)System.GC.GetTotalMemory(false); // the managed heap size only, no fragmentation
	}
	private static int GetMemoryTotal()
	{
		return -1; // not relevant
	}
	private static int GetMemoryFree()
	{
		return -1; // not relevant
	}

}
