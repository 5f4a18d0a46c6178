/*
 * Shows one growl panel at a time and steps it through Enter, Display and Exit. StartGrowl marks
 * the "PanelGrowl" slot busy with PlayerManager, activates the child view that matches the growl
 * type and plays the tween forward. When the tween ends, FinishAnim starts the timed display after
 * Enter. After Exit it disables the tween, resets skill animations and marks the slot ready again.
 * A tap during Display ends the growl early.
 */
using UnityEngine;
using System.Collections;

public class PlayerGrowl : MonoBehaviour 
{
	public GameObject messageType;
	public GameObject missionType;
	public GameObject skillType;
	
	public TweenPosition growlAnimation;
	
	private GrowlModel mGrowlModel;
	
	public float animateDelay = 1.5f;
	public float growlDuration = 6f;
	
	private AnimState animState;
	
	/// <summary>
	/// Which leg of the show/hide sequence is running; FinishAnim and GrowlDisplay branch on it.
	/// </summary>
	private enum AnimState
	{
		None,
		Enter,
		Display,
		Exit
	}
	
	private bool mIsActive = false;
	private bool isDismissable = false;
	
	public bool IsActive
	{
		get { return mIsActive;}
	}
	
	public void StartGrowl(GrowlModel growl)
	{
		SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("PanelGrowl", false);
		mGrowlModel = growl;
		SetGrowlType(mGrowlModel.type);
		GrowlEnter();
	}
	
	private void GrowlEnter()
	{
		animState = AnimState.Enter;
		growlAnimation.enabled = true;
		growlAnimation.Play(true);
	}
	
	private IEnumerator GrowlDisplay()
	{
		animState = AnimState.Display;
		isDismissable = true;
		yield return new WaitForSeconds(growlDuration);
		// A tap may already have moved the state to Exit during the wait, and this check prevents
		// a second exit.
		if(animState == AnimState.Display)
		{
			GrowlExit();
		}
	}
	
	private void GrowlExit()
	{
		animState = AnimState.Exit;
		growlAnimation.Play(false);
		isDismissable = false;
		// The string form of StopCoroutine only stops coroutines started by name, which is why
		// FinishAnim starts them with strings.
		StopCoroutine("GrowlDisplay");
		StopCoroutine("GrowlAnimate");
	}
	
	private void FinishAnim()
	{
		if(animState == AnimState.Enter)
		{
			StartCoroutine("GrowlDisplay");
			StartCoroutine("GrowlAnimate");
		}
		else if(animState == AnimState.Exit)
		{
			growlAnimation.enabled = false;
			if(mGrowlModel is SkillGrowlModel)
			{
				skillType.GetComponent<PlayerGrowlSkillType>().ResetAnimations();
			}
			SingletonMonoBehaviour<PlayerManager>.Instance.GrowlReady("PanelGrowl", true);
		}
	}
	
	private void SetGrowlType(GrowlModel.GrowlType type)
	{
		switch(type)
		{
		case GrowlModel.GrowlType.Chat:
			NGUITools.SetActive(messageType, true);
			NGUITools.SetActive(missionType, false);
			NGUITools.SetActive(skillType, false);
			break;
		case GrowlModel.GrowlType.Mission:
			NGUITools.SetActive(messageType, false);
			NGUITools.SetActive(missionType, true);
			NGUITools.SetActive(skillType, false);
			break;
		case GrowlModel.GrowlType.Skill:
			NGUITools.SetActive(messageType, false);
			NGUITools.SetActive(missionType, false);
			NGUITools.SetActive(skillType, true);
			// Skill growls are filled with their starting values before the enter tween plays.
			UpdateGrowl(mGrowlModel as SkillGrowlModel);
			break;
		}
	}
	
	private IEnumerator GrowlAnimate()
	{
		yield return new WaitForSeconds(animateDelay);
		// Only skill growls animate after the delay; the chat and mission views stay static.
		switch(mGrowlModel.type)
		{
		case GrowlModel.GrowlType.Chat:
			break;
		case GrowlModel.GrowlType.Mission:
			break;
		case GrowlModel.GrowlType.Skill:
			StartGrowlAnimation(mGrowlModel as SkillGrowlModel);
			break;
		}
		
	}
	
	private void UpdateGrowl(SkillGrowlModel model)
	{
		skillType.GetComponent<PlayerGrowlSkillType>().Setup(model);
	}
	
	private void StartGrowlAnimation(SkillGrowlModel model)
	{
				skillType.GetComponent<PlayerGrowlSkillType>().AnimateChain();
	
	}
	
	private void TapGrowl()
	{
		// Taps only count between the start of Display and the exit.
		if(isDismissable)
		{
			Debug.Log("Tap Growl");
			GrowlExit();
		}
	}
}
