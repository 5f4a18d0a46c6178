/*
 * Reads an avatar's model id and the set of clothing it wears from a web service response, and
 * compares two such models by value. SerializeFrom first lets the base class read its own fields,
 * then fills the worn set either from a "clothing" array of entries flagged is_worn or, when that
 * key is absent, from a comma-separated "clothing_worn" string. Clothing ids are resolved through
 * GameDataManager's clothing dictionary, so that data must be loaded before a response is parsed.
 * The nested comparer treats two models as equal when their ids match and their worn sets hold the
 * same items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// アバター画像情報モデル
/// </summary>
public class AvatarImageModel : BaseResponse
{
	private string					                   mModelId = null;
	private AvatarClothingSet                          mWornClothing = null;

	public AvatarImageModel()
	{
	}

	public override void SerializeFrom( WebServiceResponseModel response ,DateTime timestamp )
	{
		base.SerializeFrom( response ,timestamp );

		SerializeFrom( response ,"model_id" ,ref mModelId );

		// 着用しているアバター服のリスト情報を取得する
		string clothingWorn = string.Empty;
		if ( response.HasKey( "clothing" ) )
		{
			// The set is created as soon as the key exists, so an array with no worn entries gives
			// an empty set rather than null, and Equals tells those two apart.
			mWornClothing = new AvatarClothingSet();

			BetterList<WebServiceResponseModel> clothings = response.GetArray<WebServiceResponseModel>( "clothing" );
			if ( clothings != null )
			{
				for ( int i = 0; i < clothings.size; i++ )
				{
					WebServiceResponseModel clothing = clothings[ i ];
					AvatarClothingModel model		 = GameDataManager.Instance.AvatarClothingDict[ clothing.GetString( "clothing_id" ) ];

					// Entries not flagged as worn are looked up but never added to the set.
					if ( clothing.GetBool( "is_worn"	) )
					{
						mWornClothing[ model ] = true;
					}
				}
			}
		}
		// 擬似データ情報
		else if ( SerializeFrom( response ,"clothing_worn" ,ref clothingWorn ) )
		{
			mWornClothing = new AvatarClothingSet();

			// For example, "a,b" gives two ids, each looked up in turn; ids that resolve to null
			// are skipped.
			string[] clothingArr = clothingWorn.Split( ',' );
			for ( int i = 0; i < clothingArr.Length; i++ )
			{
				AvatarClothingModel model = GameDataManager.Instance.AvatarClothingDict[ clothingArr[ i ] ];
				if ( model != null )
				{
					mWornClothing[ model ] = true;
				}
			}
		}
	}
	
	public override WebServiceResponseModel SerializeTo()
	{
		// No response is built from this model; callers always get null.
		return null;
	}

	public string ModelId
	{
		get { return mModelId; }
	}

	public AvatarClothingSet WornClothing
	{
		get { return mWornClothing; }
	}

	public class EqualityComparer : IEqualityComparer<AvatarImageModel>
	{
		public EqualityComparer()
		{
		}

		public bool Equals( AvatarImageModel x ,AvatarImageModel y )
		{
			// String inequality compares by value, so two null ids count as equal.
			if ( x.mModelId			!= y.mModelId )			{ return false; }
			if ( x.mWornClothing	== null &&
				 y.mWornClothing	!= null )				{ return false; }
			if ( x.mWornClothing	!= null &&
				 y.mWornClothing	== null )				{ return false; }
			if ( x.mWornClothing	== null &&
				 y.mWornClothing	== null )				{ return true; }

			// Comparing counts first means the loop only has to check one direction: equal counts
			// plus every item of x being present in y means the sets match.
			if ( x.mWornClothing.NumElements != y.mWornClothing.NumElements ) { return false; }

			foreach ( AvatarClothingModel data in x.mWornClothing )
			{
				if ( !y.mWornClothing[ data ] )				{ return false; }
			}

			return true;
		}

		/// <summary>
		/// The hash uses the model id alone when mWornClothing is null, as Equals accepts null sets.
		/// </summary>
		public int GetHashCode( AvatarImageModel obj )
		{
			if ( obj.mWornClothing == null ) { return obj.mModelId != null ? obj.mModelId.GetHashCode() : 0; }
			// The set's own hash overload folds the model id in, so the id and the worn items both
			// feed the result.
			return obj.mWornClothing.GetHashCode( obj.mModelId );
		}
	}
}
