/*
 * Small avatar icon for a haven member. SetData moves the headshot subscription to the new player,
 * UpdateAvatarTexture shows the texture when it arrives, and OnDestroy releases it.
 */
using UnityEngine;

public class DDHavenMemberIconCell : MonoBehaviour
{
    public UILabel Name;
    public UITexture Avatar;

    private PlayerModel mPlayerModel;

    public void SetData(HavenMemberModel member)
    {
		//multishare
        if (mPlayerModel != null)
        {
        	mPlayerModel.ReleaseAvatarHeadshot();
        	mPlayerModel.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
        }
        mPlayerModel = member.Player;

        mPlayerModel.OnUpdateAvatarHeadshot += UpdateAvatarTexture;
        mPlayerModel.GetAvatarHeadshot();
    }

    void UpdateAvatarTexture(PlayerModel player, Texture2D texture)
	{
		Avatar.material = null;
		Avatar.mainTexture = texture;
		Avatar.uvRect = DynamicTextureCombiner.UNIT_UVRECT;
	}

    void OnDestroy()
    {
        if (mPlayerModel != null)
        {
        	mPlayerModel.ReleaseAvatarHeadshot();
        	mPlayerModel.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
        }
    }
}
