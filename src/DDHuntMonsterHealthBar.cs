/*
 * Keeps a health bar over its monster every frame. It copies the monster's world x and y with z =
 * 0, then adds in local space 85% of the texture's y scale plus the configurable offset. Finally
 * it caps local y at 250.
 */
using UnityEngine;

public class DDHuntMonsterHealthBar : MonoBehaviour 
{
	public UISlider slider;
	public UILabel nameLabel;
	
	public DDHuntMonster attachedMonster;
	
	public Vector3 offset;
	
	// Update is called once per frame
	void Update () 
	{
		if(attachedMonster != null)
		{	
			Vector3 posOffset = new Vector3(0, attachedMonster.monsterTexture.transform.localScale.y*.85f , 0f);
			gameObject.transform.position = new Vector3(attachedMonster.transform.position.x,attachedMonster.transform.position.y,0);

			gameObject.transform.localPosition = gameObject.transform.localPosition + posOffset + offset;
			
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 
				Mathf.Min(gameObject.transform.localPosition.y, 250), 
				gameObject.transform.localPosition.z);
			
		}
	}
	
}
