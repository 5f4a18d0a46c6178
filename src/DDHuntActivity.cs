/*
 * Places a monster texture at a position plus a fixed offset and switches on its child scale tween
 * after a random delay of up to 1.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class DDHuntActivity : MonoBehaviour 
{
	public UITexture monster;
	public GameObject activityObject;
	public Vector3 offset;
	
	void Start () 
	{
		// A bottom pivot makes the texture scale out from its base edge.
		monster.pivot = UIWidget.Pivot.Bottom;
		
		StartCoroutine(StartTween());		
	}
	
	public void SetAtPosition(Vector3 position)
	{
		var final = position + offset;
		transform.localPosition = new Vector3(final.x,final.y,final.z -.1f);
	}
	
	IEnumerator StartTween()
	{
		yield return new WaitForSeconds(Random.Range(0f,1.5f));
		TweenScale tween = GetComponentInChildren<TweenScale>();
		if(tween != null)
		{
			tween.enabled = true;
		} 
	}
	
}
