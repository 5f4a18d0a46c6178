/*
 * Drives one helper card inside a hunt grid and plays its hurt and attack feedback. CreateHelper
 * loads the prefab once into a static cache, adds an instance under the grid and stores that grid
 * on the helper. PlayHurt shows the overlay and shake and starts the hurt sound; half a second
 * later it hides them and repositions the grid so the shaken card returns to its slot. PlayAttack
 * runs a scale tween with its sound, then stops the tween and restores normal scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DDHuntHelper : MonoBehaviour 
{
	public UITexture helperImage;
	public UILabel helperName;
	public UISprite overlay;
	public TweenPosition hurtShake;
	public TweenScale attackTween;
	
	public int procCharges;
	public int procChance;
	public int damage;
	
	public AudioSource attackSound;
	public AudioSource hurtSound;
	
	private UIGrid mGrid;
	
	public static GameObject mPrefab = null;
	
	public static DDHuntHelper CreateHelper(UIGrid parentGrid)
	{
		if(mPrefab == null)
				mPrefab = Resources.Load("Prefabs/Hunt/DDHuntHelper") as GameObject;
		
		GameObject helperObject = NGUITools.AddChild(parentGrid.gameObject, mPrefab);
		
		DDHuntHelper helper = helperObject.GetComponent<DDHuntHelper>();
		// EndHurt calls Reposition on this grid, so a helper must come from CreateHelper for the
		// hurt sequence to finish.
		helper.mGrid = parentGrid;
		
		return helper;
	}
	
	void Start()
	{
		overlay.enabled = false;
	}
	
	public void PlayHurt()
	{
		overlay.enabled = true;
		hurtShake.Reset();
		hurtShake.Play(true);
		StartCoroutine(EndHurt());
		
		hurtSound.Play();
	}
	
	IEnumerator EndHurt()
	{
		yield return new WaitForSeconds(0.5f);
		
		overlay.enabled = false;
		hurtShake.enabled = false;
		mGrid.Reposition();
	}

    public void PlayAttack()
    {
		attackTween.Reset();
		attackTween.Play(true);
		StartCoroutine(EndAttack());
		
		attackSound.Play();
	}
	
	IEnumerator EndAttack()
	{
		yield return new WaitForSeconds(attackTween.duration);
		
		attackTween.enabled = false;
		// Scale is forced back to one after the tween is switched off, so the card ends at normal
		// size whatever value the tween last wrote.
		this.transform.localScale = Vector3.one;
	}
}
