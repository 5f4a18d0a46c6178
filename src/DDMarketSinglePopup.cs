/*
 * Shows a single item being repaired, upgraded or used. The caller sets SingleItem, Condition and
 * mThisType, then OnNavigate loads the icon, sets the title and the starting slider position, and
 * starts Play, which fills the slider to 1 over 1.95 seconds and shows Done after 2. Update
 * mirrors the slider in the percent label and blocks dismissal until the value reaches 1.
 * PreNavigate and OnDismiss mark the "MarketItemPopup" mission script as not ready and then ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DDMarketSinglePopup : MonoBehaviour 
{
    #region Enumerations

    public enum MarketPopupType
    {
        Repair,
        Upgrade,
        Use
    }

    #endregion

    #region Serialized Variables

    [SerializeField]
    UILabel _title;
    [SerializeField]
    UITexture _itemIcon;
    [SerializeField]
    UILabel _itemName;
    [SerializeField]
    UISlider _slider;
    [SerializeField]
    UILabel _progressLabel;
    [SerializeField]
    GameObject _doneBtn;

    #endregion

    #region Private Variables

    ItemModel mItemModel;
    InventoryItemModel mInventoryItemModel;
    public MarketPopupType mThisType;
    /// <summary>
    /// A percentage from 0 to 100, used as the starting slider position for Repair and Upgrade.
    /// </summary>
    int mCondition;
    float mValue;
    NavigationProperties mProps;

    #endregion

    #region Unity Methods

    void Awake()
    {
        // NavigationProperties is optional; every use of it is null-checked.
        mProps = GetComponent<NavigationProperties>();
    }

    /// <summary>
    /// Dismissal stays blocked while the value is below 1. Once the slider reaches 1,
    /// canBeDismissed is set true every frame after that.
    /// </summary>
    void Update()
    {
        if(mValue < 1.0f)
        {
            mValue = _slider.sliderValue;
            mValue = mValue < 1.0f ? mValue : 1.0f;
            _progressLabel.text = (mValue * 100.0f).ToString("0") + "%";
            if(mProps != null)
            {
                mProps.canBeDismissed = false;
            }
        }
        else
        {
            if(mProps != null)
            {
                mProps.canBeDismissed = true;
            }
        }
    }

    #endregion

    #region NGUI Methods

    void PreNavigate()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("MarketItemPopup", false);

        if(mProps != null)
        {
            // Dismissal is blocked before OnNavigate, so the popup can't be closed before the
            // animation begins.
            mProps.canBeDismissed = false;
        }
    }

    void OnNavigate()
    {
        mValue = 0.0f;
        NGUITools.SetActive(_doneBtn,false);

        // The icon from a previous showing is unloaded before the new one is requested.
        if(_itemIcon.mainTexture != null)
        {
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(_itemIcon.mainTexture.name);
        }
        SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(mItemModel.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", OnLoadMarkItem);
        _itemIcon.transform.localScale = new Vector3(130.0f, 130.0f, 1.0f);

        _itemName.text = mItemModel.Name; 

        switch(mThisType)
        {
            case MarketPopupType.Repair:
                _title.text = "Repair";
                // For example, Condition 75 starts the slider at 0.75, so the tween fills the last
                // quarter. Use always starts from 0.
                _slider.sliderValue = mCondition / 100.0f;
                break;
            case MarketPopupType.Upgrade:
                _title.text = "Upgrade";
                _slider.sliderValue = mCondition / 100.0f;
                break;
            case MarketPopupType.Use:
                _title.text = "Use";
                _slider.sliderValue = 0.0f;
                break;
        }
        StartCoroutine(Play());
    }

    void OnDismiss()
    {
        SingletonMonoBehaviour<MissionManager>.Instance.ReadyForScript("MarketItemPopup", true);
    }

    void OnDestroy()
    {
        // Releases whatever icon the last showing left loaded.
        if(_itemIcon.mainTexture != null)
        {
            SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(_itemIcon.mainTexture.name);
        }    
    }

    #endregion

    #region Module Methods

    void OnLoadMarkItem(Texture2D responce, object storedData, bool final)
    {
        if(responce!=null)
        {
            _itemIcon.material = null;
            _itemIcon.mainTexture = responce;
            // The scale of 130 set in OnNavigate is replaced here by the texture's pixel size once
            // loading succeeds.
            _itemIcon.MakePixelPerfect();
        }
    }

    #endregion

    #region Coroutines

    IEnumerator Play()
    {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(_doneBtn,false);

        _slider.numberOfSteps = 0;
        TweenSlider valueTween = _slider.gameObject.AddComponent<TweenSlider>();
        valueTween.duration = 1.95f;
        valueTween.method = UITweener.Method.Linear;
        valueTween.from = _slider.sliderValue;
        valueTween.to = 1.0f;

        yield return new WaitForSeconds(2.0f);
        NGUITools.SetActive(_doneBtn,true);
    }

    #endregion

    #region Accessors

    public ItemModel SingleItem
    {
        set
        {
            mItemModel = value;
        }
    }

    public int Condition
    {
        set
        {
            mCondition = value;
        }
    }

    #endregion
}
