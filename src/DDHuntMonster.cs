/*
 * Shows a hunt monster as a small frame animation plus tweens for idle sway, attack, hurt and
 * death. CreateMonster instantiates the prefab, scales the model to the player's level if it is
 * still unscaled, and sets health and draw depth. It then builds a default frame ("_0"), loaded
 * and shown at once, and an attack frame ("_1"), loaded later by ReadyForAttack. Attack runs
 * GoToFrame on the attack frame, which raises OnAttackHit, waits, returns to frame 0 and then
 * calls Idle, which raises OnAttackFinished. Kill plays the death, fade and colour tweens, then
 * hides the object and unloads its frame textures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DDHuntMonster : MonoBehaviour 
{
	public UITexture monsterTexture;
	
	public TweenPosition idleTween;
	public TweenScale attackTween;
	public TweenPosition hurtTween;
	public TweenPosition killTween;
	public TweenAlpha killAlpha;
	public TweenPosition deathTween;
	public TweenColor killColorTween;
	public TweenScale attackTweenFlipped;
	
	public float currentHealth;
	
	public MonsterModel monsterModel;
	
	public int attackStartFrame = 1;
	
	public InventoryWeaponModel killWeapon;
	
	public BetterList<DDHuntMonsterFrame> frames;
	private int mPreviousFrame;
	
	private DDHuntMonsterFrame mAttackFrame;
	
	private bool mAttackFrameReady = false;
	
	[NonSerialized]
	public bool isFlipped = false;
	
	public delegate void OnAttackHitDelegate(DDHuntMonster monster);
	public delegate void OnAttackFinishedDelegate(DDHuntMonster monster);
	public event OnAttackHitDelegate OnAttackHit;
	public event OnAttackFinishedDelegate OnAttackFinished;
	
	public static float monsterLoadDelay = 0f;

	/// <summary>
	/// Static initialiser, so the prefab is loaded once when the class is first used and is shared
	/// by every CreateMonster call.
	/// </summary>
	private static UnityEngine.Object mPrefab = Resources.Load("Prefabs/Hunt/DDHuntMonster");
	
	public static DDHuntMonster CreateMonster(int position, MonsterModel model)
	{
		GameObject monsterObj = UnityEngine.Object.Instantiate(mPrefab) as GameObject;
		
		if(monsterObj != null)
		{
			DDHuntMonster monster = monsterObj.GetComponent<DDHuntMonster>();
			
			if(monster != null)
			{
				//scale if model is not scaled yet
				if(model.Level == 0)
					model.ScaleMonster(PlayerManager.Instance.CurrentPlayer.Level);
				
				monster.monsterModel = model;
				// Negative depth draws later positions underneath earlier ones; position 0 gets
				// depth 0 and position 2 gets depth -2, so it sits behind.
				monster.monsterTexture.depth = -position;
				monster.currentHealth = model.MaxHealth;
				
				string textureName1 = model.Image + "_0.png";
				
				DDHuntMonsterFrame f1 = new DDHuntMonsterFrame();
				f1.textureName = "Textures/Hunt/Monsters/" + textureName1;
				f1.delay = 0f;
				f1.duration = 0;
				f1.nextFrame = 0;
				f1.triggerOnAttack = false;
				f1.monster = monster;
				// Only frames flagged as default are pushed onto the widget when their texture
				// arrives; the attack frame's texture is just stored until GoToFrame reaches it.
				f1.defaultFrame = true;
								
				ResourceManager.Instance.LoadFile(textureName1, 
						"Textures/Hunt/Placeholder/mon_placeholder", 
						"Textures/Hunt/Monsters", 
						OnMonsterTextureLoad, f1, false);
				
				string textureName2 = model.Image + "_1.png";
				
				DDHuntMonsterFrame f2 = new DDHuntMonsterFrame();
				f2.textureName = "Textures/Hunt/Monsters/" + textureName2;
				f2.delay = 0f;
				f2.duration = 1.0f;
				f2.nextFrame = 0;
				f2.triggerOnAttack = true;
				f2.monster = monster;
				
				// The frame that raises OnAttackHit is remembered so ReadyForAttack and
				// UnloadMonsterTextures can find it without searching the list.
				if(f2.triggerOnAttack)
					monster.mAttackFrame = f2;
				
				BetterList<DDHuntMonsterFrame> f = new BetterList<DDHuntMonsterFrame>();
				f.Add(f1);
				f.Add(f2);
				
				monster.frames = f;
				
				// Index 1 is f2, so Attack starts on the attack frame.
				monster.attackStartFrame = 1;
				
				return monster;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Requests the attack texture at most once. mAttackFrameReady blocks repeat loads, and
	/// UnloadMonsterTextures also checks it before releasing that frame.
	/// </summary>
	public void ReadyForAttack()
	{
		if(mAttackFrameReady)
			return;
		
		mAttackFrameReady = true;
		
		// LoadFile takes a bare file name plus a separate folder, so the folder prefix stored in
		// textureName is removed first.
		string textureName = mAttackFrame.textureName.Replace("Textures/Hunt/Monsters/", String.Empty);
		
		ResourceManager.Instance.LoadFile(textureName, 
				"Textures/Hunt/Placeholder/mon_placeholder", 
				"Textures/Hunt/Monsters", 
				OnMonsterTextureLoad, mAttackFrame, false);
	}
	
	public void PreloadOtherFrames()
	{
		// Starts at 1 because frame 0 is already loaded in CreateMonster. No callback or frame is
		// passed, so these loads never assign a texture to any frame.
		for(int i = 1; i < frames.size; i++)
		{
			string textureName = frames[i].textureName.Replace("Textures/Hunt/Monsters/", String.Empty);
		
			ResourceManager.Instance.LoadFile(textureName, 
					"Textures/Hunt/Placeholder/mon_placeholder", 
					"Textures/Hunt/Monsters", 
					null, null, true);
		}
	}

	
	/// <summary>
	/// storedData is the DDHuntMonsterFrame passed to LoadFile. The texture is always stored on the
	/// frame, but it reaches the widget only for a default frame whose monster link is still set.
	/// OnDestroy clears that link, so a load that finishes late touches no destroyed monster.
	/// </summary>
	static void OnMonsterTextureLoad(Texture2D responce, object storedData, bool final)
	{
		if(responce != null)
		{
			DDHuntMonsterFrame frame = (DDHuntMonsterFrame)storedData;
			frame.texture = responce;
			
			if(frame.defaultFrame)
			{
				if(frame.monster != null)
					frame.monster.SetMonsterFrame(frame);
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
        // Random sway of 10 to 15 units with a random sign. The integer Range(0, 2) returns 0 or
        // 1, giving (-1)^0 = 1 or (-1)^1 = -1; for example 12 × -1 makes the tween end at x = -12.
        idleTween.to.x = UnityEngine.Random.Range(10.0f, 15.0f) * Mathf.Pow(-1, UnityEngine.Random.Range(0, 2));
		idleTween.duration = UnityEngine.Random.Range(2.0f, 3.0f);
	}
	
	void OnDestroy()
	{
		for(int i = 0; i < frames.size; i++)
			frames[i].monster = null;
	}
	
	/// <summary>
	/// Runs when GoToFrame reaches frame 0. It resumes the sway, reverses whichever attack tween
	/// matches isFlipped, and raises OnAttackFinished without a null check, so a handler must be
	/// attached before any attack.
	/// </summary>
	public void Idle()
	{
		idleTween.enabled = true;
		
		if(isFlipped)
			attackTweenFlipped.Play (false);
		else
			attackTween.Play(false);
		
		OnAttackFinished(this);
	}
	
	public void Attack()
	{
		// GoToFrame raises OnAttackHit without a null check, so OnAttackHit also needs a handler
		// before Attack is called.
		StartCoroutine(GoToFrame(attackStartFrame));
		
		idleTween.enabled = false;
		
		if(isFlipped)
			attackTweenFlipped.Play (true);
		else
			attackTween.Play(true);
		
		PlayAttackSound();
	}
	
	public void Hurt()
	{
		idleTween.enabled = false;
		hurtTween.enabled = true;
		StartCoroutine(EndHurt());
		
	}
	
	IEnumerator EndHurt()
	{
		yield return new WaitForSeconds(0.5f);
		
		idleTween.enabled = true;
		hurtTween.enabled = false;
	}
	
	public void Kill(InventoryWeaponModel weapon)
	{
		killWeapon = weapon;
		
		idleTween.enabled = false;
		hurtTween.enabled = false;
		deathTween.enabled = true;
		StartCoroutine(EndKill());
		
		PlayDeathSound();
	}
	
	/// <summary>
	/// Waits 0.5 s for the death motion, starts the fade and colour tweens, waits out the fade,
	/// then hides the object and releases its textures.
	/// </summary>
	IEnumerator EndKill()
	{
		yield return new WaitForSeconds(0.5f);
		
		killAlpha.enabled = true;
		killColorTween.enabled = true;
		
		yield return new WaitForSeconds(killAlpha.duration);
		
		NGUITools.SetActive(this.gameObject, false);
		UnloadMonsterTextures();
	}
	
	/// <summary>
	/// Hides the object and releases every frame texture that is set, clearing each reference. The
	/// attack frame is released only after ReadyForAttack has loaded it. The load callback is
	/// passed back to UnloadFile.
	/// </summary>
	public void UnloadMonsterTextures()
	{
		NGUITools.SetActive(this.gameObject, false);
		
		for(int i = 0; i < frames.size; i++)
		{
			if(frames[i].texture != null)
			{
				if(frames[i] == mAttackFrame)
				{
					if(!mAttackFrameReady)
						continue;
				}
				
				ResourceManager.Instance.UnloadFile(frames[i].texture.name, false, OnMonsterTextureLoad);
				frames[i].texture = null;
			}
		}
    }
	
	void SetMonsterFrame(DDHuntMonsterFrame frame)
	{
		monsterTexture.material = null;
		monsterTexture.mainTexture = frame.texture;
		monsterTexture.MakePixelPerfect();
	}
	
	/// <summary>
	/// Example from Attack, GoToFrame(1): f2 has no delay, so it is shown at once and raises
	/// OnAttackHit. nextFrame takes mPreviousFrame (0 at first) and mPreviousFrame becomes 1. Its
	/// 1.0 s duration is waited out, and because f2.nextFrame (0) differs from 1 it is used,
	/// starting GoToFrame(0). Frame 0 has duration 0, so there is no wait or chaining, and n == 0
	/// calls Idle. A frame whose nextFrame equals itself falls back to the previous frame instead.
	/// </summary>
	IEnumerator GoToFrame(int n)
	{
		DDHuntMonsterFrame frame = frames[n];
		
		if(frame.delay > 0)
			yield return new WaitForSeconds(frame.delay);
		
		SetMonsterFrame(frame);
		
		if(frame.triggerOnAttack)
			OnAttackHit(this);
		
		int nextFrame = mPreviousFrame;
		mPreviousFrame = n;
		
		if(frame.duration > 0)
		{
			yield return new WaitForSeconds(frame.duration);
			
			if(frame.nextFrame != n)
				nextFrame = frame.nextFrame;
			
			StartCoroutine(GoToFrame(nextFrame));
		}
		
		if(n == 0)
			Idle();
	}
	
    private void PlayAttackSound()
    {
		// Looks up the DDHuntMonster component on its own GameObject and plays the attack clip
		// named by its model.
		DDHuntMonster monsterRoot = (DDHuntMonster)this.gameObject.GetComponent(typeof(DDHuntMonster));
		if (monsterRoot != null)
		{
			PlaySoundFromLibrary(monsterRoot.monsterModel.AttackSound);
		}
    }

    private void PlayDeathSound()
    {
		DDHuntMonster monsterRoot = (DDHuntMonster)this.gameObject.GetComponent(typeof(DDHuntMonster));
		if (monsterRoot != null)
		{
			PlaySoundFromLibrary(monsterRoot.monsterModel.DeathSound);
		}
    }
	
	private void PlaySoundFromLibrary(string clipName)
	{
		// The library is found by the GameObject name "SoundLibrary" on every call; if no such
		// object exists, no sound plays.
		GameObject soundLibObject = GameObject.Find("SoundLibrary");
		if (soundLibObject != null)
		{
			SoundLibrary soundLib = soundLibObject.GetComponent<SoundLibrary>();
			soundLib.PlayClip(clipName);
		}
	}
}

/// <summary>
/// One animation step: path, delay before showing, and how long it stays before moving to nextFrame
/// (0 means stay). It also holds whether it raises OnAttackHit, the loaded texture, and the owning
/// monster.
/// </summary>
public class DDHuntMonsterFrame
{
	public string textureName;
	public float delay;
	public float duration;
	public int nextFrame;
	public bool triggerOnAttack;
	
	public Texture2D texture;
	public int width;
	public int height;
	
	public bool defaultFrame;
	
	public DDHuntMonster monster;
}
