/*
 * Shows the average frame rate over each interval on the UILabel of the same GameObject, coloured
 * red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
	
	private float accum;
	private int frames;
	private float timeleft;
	private UILabel thisObj;
	
	private void Start()
	{
		thisObj = this.gameObject.GetComponent<UILabel>();
		timeleft = updateInterval;
	}
	
	private void Update()
	{
		timeleft -= Time.deltaTime;
		// Example: 30 frames of 1/60 s at timeScale 1 sum to 1800, and 1800/30 gives 60.00 FPS.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
			
		// Interval ended - update GUI text and start new interval
		
		if( timeleft <= 0.0 )
		{
			float fpsVal = ( accum / ( float ) frames );
			string format = string.Format( "{0:F2} FPS", fpsVal );
			thisObj.text = format;
			
			if(fpsVal < 10) 
			{
				thisObj.color = Color.red;
			}
			else if(fpsVal < 30) 
			{
				thisObj.color = Color.yellow;
			}
			else
			{
				thisObj.color = Color.green;
			}
			
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
