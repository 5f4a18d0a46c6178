/*
 * Row for one haven member. SetData fills the name, level, title, role and colour-coded health,
 * loads the rank icon and subscribes to the player's avatar headshot, and OnDestroy releases the
 * icon file and the headshot. Clicking the row opens the player commands popup.
 */
using UnityEngine;

public class DDHavenMemberCell : MonoBehaviour
{
	public UILabel          nameLabel;
	public UILabel          titleLabel;
    public UILabel          roleLabel;
    public UILabel          healthLabel;
    public UISlicedSprite   background;
    public UITexture		Avatar;
    public UITexture        titleIcon;
    public HavenMemberModel mMember;
    private PlayerModel     mPlayerModel;
    private TitleModel		mTitle;

    public void SetData(HavenMemberModel member,int index)
    {

        
        // Alternates row colours: even index grey, odd index white.
        background.color = index % 2 == 0 ? Color.grey : Color.white;

        //multishare
        if (mPlayerModel != null)
        {
        	// A reused cell first releases the previous player's headshot and unsubscribes, so a
        	// late texture for that player cannot overwrite this row.
        	mPlayerModel.ReleaseAvatarHeadshot();
        	mPlayerModel.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
        }

		mPlayerModel = member.Player;
		mMember = member;
        
        if (mPlayerModel.Title != null)
        {
        	mTitle = mPlayerModel.Title;
            titleLabel.text = mTitle.Name; 

            if (mTitle.RankImage != string.Empty)
            {
                // titleIcon is passed in as stored data and comes back to OnLoadIconTexture, which
                // applies the texture to it.
                SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mTitle.RankImage, string.Empty, string.Empty, OnLoadIconTexture, titleIcon, false);
            }
            else
            {
                NGUITools.SetActive(titleIcon.gameObject, false);
            }
        }
        else
        {
            titleLabel.text = string.Empty;
        	mTitle = null;
        }
        nameLabel.text = mPlayerModel.Name + " [" + mPlayerModel.Level.ToString() + "] ";

        roleLabel.text = mMember.Role.Id;
        // NGUI colour tags show red below the maximum and green when full; for example, 40/100
        // shows "[ff2f2f]40/100".
        healthLabel.text = "Health: " + (mPlayerModel.Health < mPlayerModel.HealthMax ? "[ff2f2f]" : "[75ff45]") + mPlayerModel.Health.ToString() + "/" + mPlayerModel.HealthMax.ToString();

        // The handler is attached before the request, so the reply has a handler to reach.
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
        if (mTitle != null && mTitle.RankImage != string.Empty)
        {
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(mTitle.RankImage, false, null);
        	mTitle = null;
        }

        if (mPlayerModel != null)
        {
        	mPlayerModel.ReleaseAvatarHeadshot();
        	mPlayerModel.OnUpdateAvatarHeadshot -= UpdateAvatarTexture;
        }
	}

    /// <summary>
    /// Ignores a null texture and leaves the icon as it was.
    /// </summary>
    private void OnLoadIconTexture(Texture2D response, object storedData, bool final)
    {
        if (response == null) { return; }
        UITexture icon = storedData as UITexture;
        icon.material = null;
        icon.mainTexture = response;
    }




    private void OnClick(GameObject sender)
    {
        DDPlayerCommandsPopup instance = DDPlayerCommandsPopup.Show(mMember.Player);
        instance.SetAllActive(false);
        instance.SetActive(instance.blockButton, true);
        // The haven button shows only when the current player has a haven and this member's haven
        // is a different object.
        instance.SetActive(instance.havenButton, mMember.Player.Haven != SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven && SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Haven != null);
        instance.SetActive(instance.healButton, true);
        instance.SetActive(instance.hireButton, true);
        instance.SetActive(instance.profileButton, true);
        instance.SetActive(instance.whisperButton, true);
        
    }
}
