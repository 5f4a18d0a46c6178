/*
 * Renders a skill-progress growl. Setup shows the previous level and progress, and AnimationChain
 * then steps to the new values with pulses, ending in a level-up stamp when the model sets
 * LevelUp.
 */
using UnityEngine;
using System.Collections;

public class PlayerGrowlSkillType : MonoBehaviour 
{
	public UILabel Title;
	public UILabel Level;
	public UILabel Progress;
	public UILabel Text;
	public GameObject LevelUp;
	
	public UISlider ProgressBar;
	
	public UIPulser labelPulse;
	public UIPulser progressPulse;
	public UIStampCrush stampCrush;
	public UIPulser levelPulse;
	
	private SkillGrowlModel model;
	
	public void Setup(SkillGrowlModel growlModel)
	{
		model = growlModel;
		Title.text = model.Title;
		Level.text = "Level " + model.PrevLevel;
		Text.text = string.Empty;
		Progress.text = model.PrevProgress + "/" + model.PrevProgressMax;
		NGUITools.SetActive(LevelUp, false);
		// The float casts avoid integer division: PrevProgress 3 of PrevProgressMax 10 gives 0.3,
		// where int division would give 0.
		ProgressBar.sliderValue = (float) model.PrevProgress / (float) model.PrevProgressMax;
	}
	
	public void AnimateChain()
	{
		StartCoroutine("AnimationChain");
	}
	
	public void ResetAnimations()
	{
		// AnimationChain is started by name in AnimateChain, so the string form stops it.
		StopCoroutine("AnimationChain");
		labelPulse.Reset();
		progressPulse.Reset();
		stampCrush.Reset();
		levelPulse.Reset();
	}
	
	private IEnumerator AnimationChain()
	{
		// The label pulse comes first, then the progress update after 0.5 s, then a 1 s wait
		// before the level-up stage, where the level label changes 0.2 s after the stamp.
		Text.text = model.Text + model.Increase;
		labelPulse.Pulse();
		yield return new WaitForSeconds(0.5f);
		progressPulse.Pulse();
		Progress.text = model.Progress + "/" + model.ProgressMax;
		ProgressBar.sliderValue = (float) model.Progress / (float) model.ProgressMax;
		yield return new WaitForSeconds(1f);
		if(model.LevelUp)
		{
			NGUITools.SetActive(LevelUp, true);
			stampCrush.Crush();
			yield return new WaitForSeconds(0.2f);
			Level.text = "Level " + model.Level;
			levelPulse.Pulse();
		}
	}
}
