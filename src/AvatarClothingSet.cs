/*
 * Keeps every known clothing model as a key with an on/off flag, so a model can be known but not
 * worn. Enumeration, ToString, NumElements and the hash see only worn models, while the placement
 * and comparison helpers rewrite the flags of models already present. OrderedTextureNames turns
 * the worn models into a texture list in layer order, with the base texture first.
 */
using System.Collections.Generic;

public class AvatarClothingSet : IEnumerable<AvatarClothingModel>
{
    /// <summary>
    /// A false flag means known but not worn; no method here removes a single key.
    /// </summary>
    protected Dictionary<AvatarClothingModel, bool> mElements = new Dictionary<AvatarClothingModel, bool>();

    #region implemented abstract members of IEnumerable

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    public IEnumerator<AvatarClothingModel> GetEnumerator()
    {
        foreach (AvatarClothingModel element in mElements.Keys)
        {
            if (mElements[element])
            {
                yield return element;
                
            }
        }
    }

    public bool this[AvatarClothingModel element]
    {
        // Unknown models read as off, so querying never adds a key.
        get
        {
            if (mElements.ContainsKey(element))
            {
                return mElements[element];
            }
            else
            {
                return false;
            }
        }

        // Assigning to an unknown model adds it, even when the value is false.
        set
        {
            if (mElements.ContainsKey(element))
            {
                mElements[element] = value;
            }
            else
            {
                mElements.Add(element, value);
            }
        }
    }

    /// <summary>
    /// Joins worn Ids with commas and trims the trailing one: worn Ids 3 and 7 give "3,7", and no
    /// worn models give an empty string.
    /// </summary>
    public override string ToString()
    {
        string clothes = string.Empty;

        foreach (AvatarClothingModel clothing in this)
        {
            clothes += clothing.Id + ",";
        }

        if (clothes != string.Empty)
        {
            clothes = clothes.Substring(0, clothes.Length - 1);
        }

        return clothes;
    }

    /// <summary>
    /// The output has one more entry than the surviving layers: with two layers left after
    /// filtering and sorting, textureNames is [baseModelTexture, first.Image, second.Image].
    /// </summary>
    public void OrderedTextureNames(string baseModelTexture, out string[] textureNames, bool onlyHeadshot = false)
    {
        BetterList<AvatarClothingLayerModel> layerList = new BetterList<AvatarClothingLayerModel>();
        BetterList<string> disabledLayers = new BetterList<string>();

        foreach (AvatarClothingModel clothing in this)
        {
            for (int j = 0; clothing.Layers != null && j < clothing.Layers.size; j++)
            {
                layerList.Add(clothing.Layers[j]);
            }

            // Add in disabled layers
            for (int j = 0; j < clothing.DisabledLayers.size; j++)
            {
                // Disabled ids are merged from all worn models, so one model can hide another
                // model's layer.
                if (!disabledLayers.Contains(clothing.DisabledLayers[j]))
                {
                    disabledLayers.Add(clothing.DisabledLayers[j]);
                }
            }
        }

        // Now remove any filtered layers
        for (int j = 0; j < layerList.size; j++)
        {
            string layerId = layerList[j].Id;

            if (onlyHeadshot && !layerList[j].ShowInHeadshot)
            {
                layerList.RemoveAt(j);
                // After RemoveAt the next layer shifts into slot j, so j is stepped back to test
                // that layer instead of skipping it.
                j--;
                continue;
            }
            else if (disabledLayers.Contains(layerId))
            {
                layerList.RemoveAt(j);
                j--;
                continue;
            }
        }

        layerList.Sort(AvatarClothingLayerModel.CompareLayer);

        textureNames = new string[layerList.size + 1];
        textureNames[0] = baseModelTexture;

        for (int j = 0; j < layerList.size; j++)
        {
            textureNames[j + 1] = layerList[j].Image;
        }
    }

    /// <summary>
    /// Only models already in the set are touched; matching keys are gathered first and written
    /// afterwards, so the dictionary is not modified while its Keys are enumerated.
    /// </summary>
    public void SetAllClothingAtPlacement(AvatarPlacementModel placement, bool value)
    {
        BetterList<AvatarClothingModel> filteredClothingList = new BetterList<AvatarClothingModel>();

        foreach (AvatarClothingModel clothing in mElements.Keys)
        {
            if (clothing.Placement == placement)
            {
                filteredClothingList.Add(clothing);
            }
        }

        for (int j = 0; j < filteredClothingList.size; j++)
        {
            mElements[filteredClothingList[j]] = value;
        }
    }

    /// <summary>
    /// Picks own models that are worn (hasClothing true) or not worn (false) in clothingSet and
    /// sets them to value; models missing from clothingSet count as not worn.
    /// </summary>
    public void CompareAndSetAllClothing(AvatarClothingSet clothingSet, bool hasClothing, bool value)
    {
        BetterList<AvatarClothingModel> filteredClothingList = new BetterList<AvatarClothingModel>();

        if (hasClothing)
        {
            foreach (AvatarClothingModel clothing in mElements.Keys)
            {
                if (clothingSet[clothing])
                {
                    filteredClothingList.Add(clothing);
                }
            }
        }
        else
        {
            foreach (AvatarClothingModel clothing in mElements.Keys)
            {
                if (!clothingSet[clothing])
                {
                    filteredClothingList.Add(clothing);
                }
            }
        }

        for (int j = 0; j < filteredClothingList.size; j++)
        {
            mElements[filteredClothingList[j]] = value;
        }
    }

    /// <summary>
    /// Replaces the target's state with every entry here, off ones included, so both sets end with
    /// the same keys and flags.
    /// </summary>
    public void CopyTo(AvatarClothingSet clothingSet)
    {
        clothingSet.mElements.Clear();
        foreach (AvatarClothingModel clothing in mElements.Keys)
        {
            clothingSet.mElements.Add(clothing, mElements[clothing]);
        }
    }

    /// <summary>
    /// True when any worn model lists placement in its ConcealedPlacements; concealingClothes is
    /// always a new list of those models.
    /// </summary>
    public bool IsPlacementConcealed(AvatarPlacementModel placement, out BetterList<AvatarClothingModel> concealingClothes)
    {
        concealingClothes = new BetterList<AvatarClothingModel>();

        foreach (AvatarClothingModel clothing in mElements.Keys)
        {
            if (mElements[clothing] && clothing.ConcealedPlacements.Contains(placement))
            {
                concealingClothes.Add(clothing);
            }
        }

        return (concealingClothes.size > 0);
    }

    /// <summary>
    /// Switches off every known model whose Placement is in the given model's ConcealedPlacements,
    /// whether or not that model is in the set; nothing changes when it conceals nothing.
    /// </summary>
    public void ConcealPlacementsByClothing(AvatarClothingModel concealingClothing)
    {
        if (concealingClothing.ConcealedPlacements.size > 0)
        {
            BetterList<AvatarClothingModel> filteredClothingList = new BetterList<AvatarClothingModel>();

            foreach (AvatarClothingModel clothing in mElements.Keys)
            {
                if (concealingClothing.ConcealedPlacements.Contains(clothing.Placement))
                {
                    filteredClothingList.Add(clothing);
                }
            }

            for (int j = 0; j < filteredClothingList.size; j++)
            {
                mElements[filteredClothingList[j]] = false;
            }
        }
    }

    #region properties

    /// <summary>
    /// Counts only worn models, so it can be less than the number of keys.
    /// </summary>
    public int NumElements
    {
        get
        {
            int numElements = 0;

            foreach (AvatarClothingModel clothing in mElements.Keys)
            {
                if (mElements[clothing])
                {
                    numElements += 1;
                }
            }

            return numElements;
        }
    }

    /// <summary>
    /// Computes 17 * 29 + modelId's hash, then hash * 29 + Id hash for each worn model; with none
    /// worn the result is 493 plus that hash, and overflow wraps in C#'s default unchecked context.
    /// </summary>
    public int GetHashCode(string modelId)
    {
        int hashCode = 17;

        hashCode = hashCode * 29 + modelId.GetHashCode();

        foreach (AvatarClothingModel clothing in mElements.Keys)
        {
            // Only count "on" clothes in the hash
            if (mElements[clothing])
            {
                hashCode = hashCode * 29 + clothing.Id.GetHashCode();
            }
        }

        return hashCode;
    }

    #endregion
}
