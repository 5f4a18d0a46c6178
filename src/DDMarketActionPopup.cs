/*
 * Runs a repair-all popup. OnNavigate shows the cash and Aethyr cost from the RepairAllModel
 * passed in through RepairAll. It rebuilds one grid cell per damaged weapon and armour piece, and
 * Reset then lays out the grid and chooses which buttons to show. When the player confirms,
 * OnRepairConfirm checks funds, sends the RepairAll web call and starts Play, which fills the
 * slider to full over about two seconds while Update copies its value into the percent label.
 * OnDismiss unloads each texture that was loaded into a grid cell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DDMarketActionPopup : MonoBehaviour
{
    #region Serialized Variables

    public UIDraggablePanel _scrollPanel;
    public UIGrid _scrollGrid;
    public GameObject _dmgEqpmtCell;

    [SerializeField]
    UILabel _cashLabel;
    [SerializeField]
    UILabel _aethyrLabel;
    [SerializeField]
    UISlider _slider;
    [SerializeField]
    UILabel _progressLabel;
    [SerializeField]
    GameObject _doneBtn;
    [SerializeField]
    GameObject _okayBtn;
    [SerializeField]
    GameObject _cnclBtn;

    #endregion

    #region Private Variables

    RepairAllModel mRepairAll;
    /// <summary>
    /// Tracks the slider value, capped at 1. Once it reaches 1 or more, Update stops changing the
    /// label, and Reset sets it to 100 to freeze the display when there is nothing to repair.
    /// </summary>
    float mValue;

    #endregion

    #region Private Data Structures

    /// <summary>
    /// Holds the cells for the current repair list. They are destroyed and rebuilt on every
    /// OnNavigate, and Play relabels them at the end.
    /// </summary>
    BetterList<GameObject> mGridChildren = new BetterList<GameObject>();

    #endregion

    #region Unity Methods

    void Update()
    {
        // For example, a slider value of 0.456 gives the label "46%". At 1.0 the label is written
        // as "100%" once and then left alone.
        if(mValue < 1.0f)
        {   
            mValue = _slider.sliderValue;
            mValue = mValue < 1.0f ? mValue : 1.0f;
            _progressLabel.text = (mValue * 100.0f).ToString("0") + "%";
        }
    }

    #endregion

    #region NGUI Methods

    void OnNavigate()
    {
        // Setting mValue back to 0 lets Update resume tracking the slider after an earlier showing
        // froze it.
        _slider.sliderValue = 0.0f;
        mValue = 0.0f;
        // RepairAll must be set before navigation, because Cost, Weapons and Armours are read here
        // without null checks.
        _cashLabel.text = mRepairAll.Cost.CashCost.ToString();
        _aethyrLabel.text = mRepairAll.Cost.AethyrCost.ToString();

        // Cells from a previous showing are destroyed immediately, so they are gone before the
        // grid repositions.
        for(int i = 0; i < mGridChildren.size; ++i)
        {
            NGUITools.DestroyImmediate(mGridChildren[i]);
        }
        mGridChildren.Clear();

        int childCount = 0;

        foreach(InventoryWeaponModel weapon in mRepairAll.Weapons)
        {
            GameObject child = null;
            child = NGUITools.AddChild(_scrollGrid.gameObject, _dmgEqpmtCell);
            mGridChildren.Add(child);
            ++childCount;
            // Names are a running count carried from weapons into armour, so with two weapons the
            // first armour cell is named "3".
            child.name = childCount.ToString();

            if(child != null)
            {
                child.GetComponentInChildren<UILabel>().text = weapon.Condition.ToString() + "%";
                UITexture tex = child.GetComponentInChildren<UITexture>();
                // The cell's UITexture is passed as stored data, so OnLoadRepairItem knows which
                // icon to fill.
                SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(weapon.Item.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", OnLoadRepairItem, tex);
                tex.transform.localScale = new Vector3(100.0f, 100.0f, 1.0f);
            }
        }
        foreach(InventoryArmourModel armour in mRepairAll.Armours)
        {
            GameObject child = null;
            child = NGUITools.AddChild(_scrollGrid.gameObject, _dmgEqpmtCell);
            mGridChildren.Add(child);
            ++childCount;
            child.name = childCount.ToString();
            if(child != null)
            {
                child.GetComponentInChildren<UILabel>().text = armour.Condition.ToString() + "%";
                UITexture tex = child.GetComponentInChildren<UITexture>();
                SingletonMonoBehaviour<ResourceManager>.Instance.LoadFile(armour.Item.Image, "Textures/Market/Placeholder/itm_placeholder", "Textures/Market", OnLoadRepairItem, tex);
                child.GetComponentInChildren<UITexture>().transform.localScale = new Vector3(100.0f, 100.0f, 1.0f);
            }
        }
        // Layout is left to Reset, which waits until the end of the frame so the new children are
        // in place.
        StartCoroutine(Reset());
    }

    void OnDismiss()
    {
        UITexture[] texts = _scrollGrid.GetComponentsInChildren<UITexture>();
        for(int i=0; i < texts.Length; ++i)
        {
            if(texts[i].mainTexture != null)
            {
                SingletonMonoBehaviour<ResourceManager>.Instance.UnloadFile(texts[i].mainTexture.name);     
            }                
        }
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Repositions the grid and scroll panel and hides the percent label. If there is anything to
    /// repair it shows Okay and Cancel; with an empty list it shows only Done and pushes mValue
    /// past 1.
    /// </summary>
    IEnumerator Reset()
    {
        yield return new WaitForEndOfFrame();
        _scrollGrid.Reposition();
        _scrollPanel.ResetPosition();

        NGUITools.SetActive(_progressLabel.gameObject,false);

        if(mGridChildren.size > 0)
        {
            NGUITools.SetActive(_doneBtn,false);
            NGUITools.SetActive(_okayBtn,true);
            NGUITools.SetActive(_cnclBtn,true);
        }
        else
        {
            mValue = 100.0f;
            NGUITools.SetActive(_doneBtn,true);
            NGUITools.SetActive(_okayBtn,false);
            NGUITools.SetActive(_cnclBtn,false);
        }
    }

    /// <summary>
    /// Hides all three buttons, shows the percent label and adds a linear TweenSlider from the
    /// current value to 1 over 1.95 seconds. After 2 seconds, just past the tween's end, Done
    /// appears and every cell's label becomes white "100%".
    /// </summary>
    IEnumerator Play()
    {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(_doneBtn,false);
        NGUITools.SetActive(_okayBtn,false);
        NGUITools.SetActive(_cnclBtn,false);

        NGUITools.SetActive(_progressLabel.gameObject,true);
        // Zero steps keeps the slider continuous, so the tween moves it smoothly instead of
        // snapping.
        _slider.numberOfSteps = 0;
        TweenSlider valueTween = _slider.gameObject.AddComponent<TweenSlider>();
        valueTween.duration = 1.95f;
        valueTween.method = UITweener.Method.Linear;
        valueTween.from = _slider.sliderValue;
        valueTween.to = 1.0f;

        yield return new WaitForSeconds(2.0f);
        NGUITools.SetActive(_doneBtn,true);

        foreach(GameObject child in mGridChildren)
        {
            child.GetComponentInChildren<UILabel>().text = "[ffffff]100%";
        }
    }

    #endregion

    #region UI Callbacks

    void OnRepairConfirm(GameObject sender)
    {
        // Equal amounts pass. If either cost exceeds the player's balance, a popup appears and no
        // web call or animation starts.
        if(mRepairAll.Cost.CashCost > SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Cash ||
          mRepairAll.Cost.AethyrCost > SingletonMonoBehaviour<PlayerManager>.Instance.CurrentPlayer.Aethyr)
        {
            GenericPopup.Show("Not Sufficient Funds", "You do not have the necessary funds to complete this transaction.");
            return;
        }

        // Play starts as soon as the call is sent; the animation does not wait for a reply.
        SingletonMonoBehaviour<WebServiceManager>.Instance.CallWebService("Market", "RepairAll", "mode", "true");
        StartCoroutine(Play());

    }

    #endregion

    #region Module Methods

    /// <summary>
    /// Only a non-null texture replaces the icon; storedData is the UITexture that OnNavigate
    /// handed to LoadFile.
    /// </summary>
    void OnLoadRepairItem(Texture2D responce, object storedData, bool final)
    {
        if(responce!=null)
        {
            UITexture itemIcon = (UITexture)storedData;
            itemIcon.material = null;
            itemIcon.mainTexture = responce;
        }
    }

    #endregion

    #region Accessors

    public RepairAllModel RepairAll
    {
        set
        {
            mRepairAll = value;
        }
    }

    #endregion
}
