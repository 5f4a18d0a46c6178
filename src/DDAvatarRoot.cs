/*
 * Exposes twenty-five UISprite fields, Layer_01 to Layer_25, which are set in the Inspector.
 * Because the fields are public, other code can reach each sprite of this root by its layer
 * number.
 */
using UnityEngine;

public class DDAvatarRoot : MonoBehaviour
{
	public UISprite Layer_01;
	public UISprite Layer_02;
	public UISprite Layer_03;
	public UISprite Layer_04;
	public UISprite Layer_05;
	public UISprite Layer_06;
	public UISprite Layer_07;
	public UISprite Layer_08;
	public UISprite Layer_09;
	public UISprite Layer_10;
	public UISprite Layer_11;
	public UISprite Layer_12;
	public UISprite Layer_13;
	public UISprite Layer_14;
	public UISprite Layer_15;
	public UISprite Layer_16;
	public UISprite Layer_17;
	public UISprite Layer_18;
	public UISprite Layer_19;
	public UISprite Layer_20;
	public UISprite Layer_21;
	public UISprite Layer_22;
	public UISprite Layer_23;
	public UISprite Layer_24;
	public UISprite Layer_25;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		
	}
	
	private void OnHat(GameObject sender)
	{
	}
}
