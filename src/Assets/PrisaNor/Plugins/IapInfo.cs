/*
 * Describes one in-app product: a game-side id, an id for each store, a name, a type and a tier.
 * The values live in plain string and int fields but are exposed through ObscuredString
 * properties. StoreId uses Config.BuildTarget to pick which of the ids applies, so the same object
 * gives the matching id in the editor, on Android or on iOS. SaveToStorage writes every field
 * under the item's Key plus a fixed suffix, and LoadFromStorage reads the same suffixes back, so
 * the two lists must stay in step.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.PrisaNor.Plugins
{
	
	public class IapInfo : StorageDataVariableBase
	{
		//параметры IAP
		private string _purchasedProductGameId;
		private string _iosStoreId;
		private string _googlePlayId;
		private string _winPhoneId;
		private string _amazonId;
		private string _iapName;
		private int _iapType;
		public IapTier Tier;
		/// <summary>
		/// Saved as its integer value, so One, Two and Three are stored as 0, 1 and 2.
		/// </summary>
		public enum IapTier
		{
			One,
			Two,
			Three
		}

	    public IapInfo(string name) : base(name)
	    {
	    }

	    /// <summary>
		/// Тип IAP
		/// </summary>
		public enum IapTypeCode
		{
            /// <summary>
            /// These numbers are what SaveToStorage writes under the type key, so renumbering them
            /// changes the meaning of saved data.
            /// </summary>
            Consumable = 1,
            NonConsumable = 2,
            Subscriptions = 3
		}

		public ObscuredString PurchasedProductGameId
		{
			get { return _purchasedProductGameId; }
			set { _purchasedProductGameId = value; }
		}

		public ObscuredString IosStoreId
    		{
			get { return _iosStoreId; }
			set { _iosStoreId = value;}
		}

		public ObscuredString GooglePlayId
		{
			get { return _googlePlayId; }
			set { _googlePlayId = value; }
		}

		public ObscuredString WinPhoneId
		{
			get { return _winPhoneId; }
			set { _winPhoneId = value; }
		}

		public ObscuredString AmazonId
		{
			get { return _amazonId; }
			set { _amazonId = value; }
		}

		/// <summary>
		/// Объединённый id для хранилища конкретной платформы: google play, ios store
		/// </summary>
		public virtual string StoreId
		{
		    get
		    {
		        // Only the editor, Android and iOS targets are mapped; AmazonId and WinPhoneId are
		        // never returned here, and any other target value throws.
		        switch (Config.BuildTarget)
		        {
                    case Config.BuildTargetType.UnityEditor:
		                return PurchasedProductGameId;
                    case Config.BuildTargetType.Android :
                        return GooglePlayId;
                    case Config.BuildTargetType.Ios:
		                return IosStoreId;
		            default:
		                throw new ArgumentOutOfRangeException();
		        }
		    }
		    set
		    {
		        // Writes go to the field the getter reads for the current target; for example, on
		        // Android setting StoreId changes GooglePlayId.
		        switch (Config.BuildTarget)
		        {
                    case Config.BuildTargetType.UnityEditor:
		                _purchasedProductGameId = value;
		                break;
                    case Config.BuildTargetType.Android:
                        _googlePlayId = value;
                        break;
                    case Config.BuildTargetType.Ios:
                        _iosStoreId = value;
		                break;
		            default:
		                throw new ArgumentOutOfRangeException();
		        }
		    }
		}

		/// <summary>
		/// Название иап  
		/// </summary>
		public ObscuredString IapName
		{
			get { return _iapName; }
			set { _iapName = value; }
		}

		/// <summary>
		/// Тип иап
		/// </summary>
		public IapTypeCode IapType
		{
			// The type is kept as an int so it can be saved directly; the cast back does not check
			// that the value is a defined member.
			get { return (IapTypeCode)_iapType; }
			set { _iapType = (int)value; }
		}

		public override string ToString()
		{
            // Prints the raw type number, for example 2 for NonConsumable. It goes through
            // StoreId, so it throws on a build target that StoreId does not map.
            return string.Format("[IapInfo: StoreId={0}, Name={1}, Type={2}]", StoreId, IapName, _iapType);
		}

	    public override void SaveToStorage(StorageBase storage)
	    {
	        // Keys are Key followed by a suffix; for example, Key "gold" gives "goldiap_name" and
	        // "goldtype".
	        storage.SetSimpleValue(Key + "iap_name", _iapName);
            storage.SetSimpleValue(Key + "type", _iapType);

            storage.SetSimpleValue(Key + "gameid", _purchasedProductGameId);

            storage.SetSimpleValue(Key + "googlePlayID", _googlePlayId);
            storage.SetSimpleValue(Key + "amazonID", _amazonId);
            storage.SetSimpleValue(Key + "iosStoreID", _iosStoreId);
            storage.SetSimpleValue(Key + "winPhoneID", _winPhoneId);

            storage.SetSimpleValue(Key + "Tier", (int)Tier);
        }

	    public override bool LoadFromStorage(StorageBase storage)
	    {
	        // Each read is ANDed into success, so one failed read makes the result false while the
	        // remaining reads still run.
	        var success = true;
            success &= storage.GetSimpleValue(Key + "iap_name", out _iapName);
	        success &= storage.GetSimpleValue(Key + "type", out _iapType);

	        success &= storage.GetSimpleValue(Key + "gameid", out _purchasedProductGameId);

            success &= storage.GetSimpleValue(Key + "googlePlayID", out _googlePlayId);
	        success &= storage.GetSimpleValue(Key + "amazonID", out _amazonId);
	        success &= storage.GetSimpleValue(Key + "iosStoreID", out _iosStoreId);
	        success &= storage.GetSimpleValue(Key + "winPhoneID", out _winPhoneId);
            // If reading or parsing the tier throws one of the caught exceptions, the load reports
            // false even when every earlier read succeeded, and Tier keeps its previous value.
            try
            {
                var tier = storage.GetSimpleValueException<int>(Key + "Tier");
                // The stored int goes through its string form; for example, 1 becomes "1" and
                // parses to IapTier.Two.
                Tier = (IapTier) Enum.Parse(typeof (IapTier), tier.ToString());
            }
            catch (KeyNotFoundException)
            {
                // Can't find instance do nothing
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
            return success;
	    }

	    public override void ResetToDefault()
	    {
	    }
	}
}
