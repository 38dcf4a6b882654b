/*
 * Shows an averaged frame rate in a UI Text, refreshing every _updateInterval seconds; it starts
 * hidden and runs only after Enable(true), since disabling the component also stops Update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer
{
	public class FPSCounter : Singleton<FPSCounter>
	{
	    [SerializeField]
	    private float _updateInterval = 0.5F;
	 
	    [SerializeField]
	    private Text _text;
	 
	    /// <summary>
	    /// Running sum, frame count and countdown for the current averaging interval, all reset
	    /// when the interval ends.
	    /// </summary>
	    private float _accum;
	    private int _frames;
	    private float _timeleft;
		
		void Start()
	    {
	        _timeleft = _updateInterval;  
			Enable(false);
	    }

		public static void Enable(bool value)
		{
			if(!Instance)
			{
				return;
			}
			Instance.Enable_(value);
		}

		protected void Enable_(bool value)
		{
			_text.enabled = value;
			this.enabled = value;
		}
	 
	    void Update()
	    {
	        _timeleft -= Time.deltaTime;
	        // Each frame adds its instantaneous rate scaled by timeScale; at 60 frames per second,
	        // timeScale 1 and a 0.5 s interval, about 30 frames each add 60 and the text shows
	        // 60.00.
	        _accum += Time.timeScale / Time.deltaTime;
	        ++_frames;
	        // Interval ended - update GUI text and start new interval
	        if(_timeleft <= 0.0)
	        {
	            // display two fractional digits (f2 format)
	            float fps = _accum / _frames;
	            string tmp = string.Empty;				
				// Above 30 is green, below 10 is red, and anything from 10 to 30 inclusive is
				// amber.
				if(fps > 30f)
				{
					tmp = "<color=#42FF00>";
				}
				else if(fps < 10f)
				{
					tmp = "<color=#FF0000>";
				}
				else
				{
					tmp = "<color=#CCAA00>";
				}
				_timeleft = _updateInterval;
				_accum = 0f;
				_frames = 0;
				
				string format = string.Format("{0}{1:F2} FPS</color>",tmp, fps);
				_text.text = format;
			}
	    }
	} 
}
