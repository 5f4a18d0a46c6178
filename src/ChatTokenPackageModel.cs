/*
 * Describes a purchasable chat token package with package id, currency id, cost, amount and name.
 * It reads and writes the same five snake_case keys, so a package read from a response can be
 * serialized back with those values.
 */
using System;

public class ChatTokenPackageModel : BaseModelResponse<ChatTokenPackageModel>
{
    #region fields

    private int mPackageId;
    private int mCurrencyId;
    private int mCost;
    private int mAmount;
    private string mName;

    #endregion

    #region constructors

    public ChatTokenPackageModel()
    {
    }

    #endregion

    #region methods

    public override void SerializeFrom(WebServiceResponseModel response, System.DateTime timestamp)
    {
        base.SerializeFrom(response, timestamp);

        BaseResponse.SerializeFrom(response, "package_id", ref mPackageId);
        BaseResponse.SerializeFrom(response, "currency_id", ref mCurrencyId);
        BaseResponse.SerializeFrom(response, "cost", ref mCost);
        BaseResponse.SerializeFrom(response, "amount", ref mAmount);
        BaseResponse.SerializeFrom(response, "name", ref mName);
    }

    /// <summary>
    /// Unlike the other response models in these files, this returns a populated result: the base
    /// result with the five fields added.
    /// </summary>
    public override WebServiceResponseModel SerializeTo()
    {
        WebServiceResponseModel result = base.SerializeTo();

        // These keys match the ones read in SerializeFrom, which keeps the round trip symmetric.
        BaseResponse.SerializeTo(ref result, "package_id", mPackageId);
        BaseResponse.SerializeTo(ref result, "currency_id", mCurrencyId);
        BaseResponse.SerializeTo(ref result, "cost", mCost);
        BaseResponse.SerializeTo(ref result, "amount", mAmount);
        BaseResponse.SerializeTo(ref result, "name", mName);

        return result;
    }

    #endregion

    #region properties

    public int PackageId { get { return mPackageId; } }
    public int CurrencyId { get { return mCurrencyId; } }
    public int Cost { get { return mCost; } }
    public int Amount { get { return mAmount; } }
    public string Name { get { return mName; } }

    #endregion
}
