/*
 * A growl model preset to the Hunt growl type on construction.
 */
using UnityEngine;









public class HuntGrowlModel : GrowlModel
{
    public HuntGrowlModel()
    {
        this.type = GrowlModel.GrowlType.Hunt;
    }
}
