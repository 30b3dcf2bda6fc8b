/*
 * Shows a frame-rate readout in an IMGUI window that can be dragged. Update adds up per-frame
 * rates, and a coroutine running every frequency seconds averages them, formats the text, picks a
 * color and resets the totals.
 */
using UnityEngine;
using System.Collections;

public class FPSDisplay : MonoBehaviour
{
	// Public members
	public bool updateColor = true;
	public bool allowDrag = true;
	public float frequency = 0.5F;
	public int nbDecimal = 1;
	private int w;
	private int h;
	public Rect startRect;

	//Private
	Color color = Color.white;
	string sFPS = string.Empty;
	float accum = 0f;
	int frames = 0;
	GUIStyle style;
	

	void Start()
	{
		w = Screen.width; 
		h = Screen.height;
		// The window starts at 80% of the screen width and is one tenth of the screen wide and
		// tall; on a 1000x500 screen that is x 800, size 100 by 50.
		startRect = new Rect(w - w/5, 0, w/10, h / 10);
		StartCoroutine(FPS());
	}
	
	void Update()
	{
		// timeScale divided by deltaTime is the frame rate scaled by game speed; at timeScale 1
		// and deltaTime 0.02 this adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
	}
	
	IEnumerator FPS()
	{
		while(true)
		{
			float fps = accum / frames;
			sFPS = fps.ToString("f"+ Mathf.Clamp(nbDecimal,0,10));
			
			color = (fps >= 30)?Color.green:((fps > 10)?Color.red:Color.yellow);
			accum = 0.0F;
			frames = 0;
			yield return new WaitForSeconds(frequency);
		}
	}
	
	void OnGUI()
	{
		if(style == null)
		{
			style = new GUIStyle(GUI.skin.label);
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
		} 
		GUI.color = (updateColor)?color:Color.white;
		startRect = GUI.Window(0, startRect, DoMyWindow, string.Empty);
	}

	void DoMyWindow(int windowID)
	{
		GUI.Label(new Rect(0, 0, startRect.width, startRect.height), sFPS, style);  
		if(allowDrag) GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
	}
}
