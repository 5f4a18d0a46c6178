/*
 * A damage effect that starts at a random offset within ±100 units on x and y and a random spin
 * about z. It hides its children, then shows them again after delay seconds.
 */
using UnityEngine;
using System.Collections;

public class DDBattleDamageEffect : MonoBehaviour
{
	public float delay;
	
	private void Start()
	{
		RandomizePosition();
		RandomizeRotation();
		
		NGUITools.SetActiveChildren(gameObject, false);
		StartCoroutine(DelayedShow());
	}
	
	private void RandomizePosition()
	{
		transform.localPosition = new Vector3(Random.Range(-100.0f, 100.0f), Random.Range(-100.0f, 100.0f), 0);
	}
	
	private void RandomizeRotation()
	{
		transform.localRotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward);
	}
	
	private IEnumerator DelayedShow()
	{
		yield return new WaitForSeconds(delay);
		NGUITools.SetActiveChildren(gameObject, true);
	}
}
