/*
 * Drives a rift particle effect made of four emitters. Start sets each emitter's size range and
 * keeps it as a base. SetSize multiplies the bases by a factor, and PositionToSlot places the
 * effect over a slot plus an offset while keeping its own z.
 */
using UnityEngine;

public class DDRiftEffect : MonoBehaviour
{
	public Vector3 offset;
	
	[SerializeField] ParticleEmitter _emitterA;
	
	[SerializeField] ParticleEmitter _emitterB;
	
	[SerializeField] ParticleEmitter _emitterC;
	
	[SerializeField] ParticleEmitter _emitterD;
	
	Vector2 mVectorA;
	
	Vector2 mVectorB;
	
	Vector2 mVectorC;
	
	Vector2 mVectorD;

	void Start()
	{
		_emitterA.minSize = 0.1f; _emitterA.maxSize = 0.3f;
		_emitterB.minSize = 0.1f; _emitterB.maxSize = 0.2f;
		_emitterC.minSize = 0.1f; _emitterC.maxSize = 0.3f;
		_emitterD.minSize = 0.1f; _emitterD.maxSize = 0.2f;
		
		// The bases are recorded once, so each SetSize call scales from them and repeated calls do
		// not compound.
		mVectorA = new Vector2 (_emitterA.minSize, _emitterA.maxSize);
		mVectorB = new Vector2 (_emitterB.minSize, _emitterB.maxSize);
		mVectorC = new Vector2 (_emitterC.minSize, _emitterC.maxSize);
		mVectorD = new Vector2 (_emitterD.minSize, _emitterD.maxSize);
	}

	public void PositionToSlot (DDMapSlot slot)
	{
		// The offset is added in the slot's parent space and then converted to world space.
		Vector3 newPosition = slot.transform.parent.TransformPoint (slot.transform.localPosition + offset);
		transform.position = new Vector3(newPosition.x, newPosition.y, transform.position.z);
	}

	void UpdateRifts (float scale)
	{
		// A scale of 0.5 maps to a factor of 1. For example, 0.75 gives 1.5, so emitter A spans
		// 0.15 to 0.45.
		SetSize(scale / 0.5f);
	}

	public void SetSize (float percent)
	{
		_emitterA.minSize = mVectorA.x * percent; _emitterA.maxSize = mVectorA.y * percent;
		_emitterB.minSize = mVectorB.x * percent; _emitterB.maxSize = mVectorB.y * percent;
		_emitterC.minSize = mVectorC.x * percent; _emitterC.maxSize = mVectorC.y * percent;
		_emitterD.minSize = mVectorD.x * percent; _emitterD.maxSize = mVectorD.y * percent;
	}
}
