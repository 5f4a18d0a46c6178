/*
 * A drifting cloud that reappears at random. ShufflePosition waits 0.5 to 5 seconds, plays the
 * fade tweens, moves the cloud to a random point inside the bounds and activates its particle.
 * Update slides the cloud left while the particle is active. CloudFinish hides the particle,
 * resets the tweens and starts the cycle again.
 */
using UnityEngine;
using System.Collections;

public class MapCloud : MonoBehaviour
{
	public GameObject cloudParticle;

	public TweenAlpha fadeIn;

	public TweenAlpha fadeOut;

	public int minX = -1700;

	public int maxX = 2200;

	public int minY = -600;

	public int maxY = 1000;

	public float speed = 10.0f;

	Vector2 mVector;

	void Awake ()
	{
		StartCoroutine (ShufflePosition ());
	}

	IEnumerator ShufflePosition ()
	{
		float delay = Random.Range (0.5f, 5f);

		yield return new WaitForSeconds (delay);

		fadeIn.Play (true);
		fadeOut.Play (true);

		// The int overload of Random.Range excludes the maximum, so x never equals maxX.
		int randX = Random.Range (minX, maxX);
		int randY = Random.Range (minY, maxY);

		transform.localPosition = new Vector3(randX, randY, transform.localPosition.z);

		NGUITools.SetActive (cloudParticle, true);
	}

	void CloudFinish ()
	{
		NGUITools.SetActive (cloudParticle, false);
		fadeIn.Reset ();
		fadeOut.Reset ();

		StartCoroutine (ShufflePosition ());
	}

	void Update ()
	{
		if (NGUITools.GetActive (cloudParticle))
		{
			// The cloud moves left at speed units per second.
			transform.localPosition -= new Vector3(speed * Time.deltaTime, 0f, 0f);
		}
	}

	void UpdateClouds (float scale)
	{
		SetSize(scale / 0.5f);
	}

	public void SetSize (float percent)
	{
		// Multiplies the current scale, so repeated calls compound.
		gameObject.transform.localScale *= percent;
	}
}
