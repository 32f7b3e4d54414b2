/*
 * Keeps a bank building's stored gold, capped by the building info's MaximumGoldKept, and shows
 * the amount as the building's icon text. AddGoldToSmoker deposits only while the owner is
 * accessible and plays a deposit effect. CollectGoldFromSmoker withdraws at most
 * MaximumGoldPerCollect per call, and CollectAllGoldFromSmoker empties the store. The total is
 * saved as a single '$'-terminated field.
 */
using UnityEngine;
using System.Text;

public partial class Building : MonoBehaviour
{
	public class BankingFunctionnality : BaseFunctionnality
	{
		public  BankingFunctionnality(Building Owner):base(Owner)
		{
		}
		
		/// <summary>
		/// Gold currently stored; it is the value Serialize writes and the icon text shows.
		/// </summary>
		int mCurrentBankGoldTotal;
		public int CurrentBankGoldTotal
		{
			get {
				return mCurrentBankGoldTotal;
			}
			set {
				mCurrentBankGoldTotal = value;
			}
		}

		public override void IsEnteringDemolishPhase ()
		{
			base.IsEnteringDemolishPhase();
			// remove native icon when we demolish it!
			mOwner.RemoveIcon();
		}
		
		public override string Serialize()
		{
			StringBuilder SerializedString = new StringBuilder(256);
			
			// For example, 120 is written as "120$"; Deserialize splits on '$' and reads only the
			// first piece.
			SerializedString.Append(mCurrentBankGoldTotal.ToString());
			SerializedString.Append('$');
			
			return SerializedString.ToString();
		}

		public override void Deserialize (string s)
		{
			string[] SplittedSerializedString = s.Split('$');
			
			mCurrentBankGoldTotal = (int)TypeConverter.ConvertType(SplittedSerializedString[0], typeof(int));
		}

		public void AddGoldToSmoker(int goldToAdd)
		{
			// if not demolishing, we can store gold
			if(mOwner.IsAccessible())
			{
				mCurrentBankGoldTotal += goldToAdd;
				// With MaximumGoldKept 500, a total of 480 plus 50 gives 530, which is reset to
				// 500; the achievement fires on every deposit that reaches the cap, including
				// deposits made when the bank is already full.
				if(mCurrentBankGoldTotal >= ((BankBuildingInfo)mOwner.GetBuildingInfo()).MaximumGoldKept)
				{
					mCurrentBankGoldTotal = ((BankBuildingInfo)mOwner.GetBuildingInfo()).MaximumGoldKept;
					AchievementManager.Instance.Get<SingleTrigger>("BankMaxed").Trigger();
				}
				
				UpdateSmokerContentText();
				if(mOwner.mEffectsSprite != null) mOwner.mEffectsSprite.FreeSprite();
                // The deposit effect is spawned only when mEffectsSpriteAnimName differs from
                // "_default"; any previous effect sprite was freed just above.
                if(mOwner.mEffectsSpriteAnimName != "_default")
				{
					mOwner.mEffectsSprite = SpriteSet.InstanciateAnimatedSprite("add_meat");
	                mOwner.mEffectsSprite.hidden = false;
	                mOwner.mEffectsSprite.PlayAnim("_default", false);
	                mOwner.SetSpriteCenterPosition(ref mOwner.mEffectsSprite ,new Vector2(40, -100));
	                mOwner.mEffectsSprite.SetZ(mOwner.mCurrentSprite.GetZ()-1);
	                mOwner.mEffectsSprite.SetAnimCompleteDelegate(mOwner.EffectsFinished);
				} 
				
				InGameMetrics.Instance().EventOnAddGoldInBank(mCurrentBankGoldTotal);
			}
		}
		
		public int CollectAllGoldFromSmoker()
		{
			int amountToReturn = mCurrentBankGoldTotal;
			
			mCurrentBankGoldTotal = 0;
			
			return amountToReturn;
		}


		public int CollectGoldFromSmoker()
		{
			int LimitToCollect = ((BankBuildingInfo)mOwner.GetBuildingInfo()).MaximumGoldPerCollect;
			int amountToReturn = LimitToCollect;
			// With MaximumGoldPerCollect 100, a total of 250 returns 100 and leaves 150, while a
			// total of 40 returns 40 and leaves 0.
			if(mCurrentBankGoldTotal < LimitToCollect)
				amountToReturn = mCurrentBankGoldTotal;
			
			mCurrentBankGoldTotal -= amountToReturn;
			
			UpdateSmokerContentText();
			
			return amountToReturn;
		}

		public void UpdateSmokerContentText()
		{
			mOwner.SetIconText(mCurrentBankGoldTotal.ToString());
		}

		public float GetSmokerProgress()
		{
			// Fill ratio: 250 stored out of 1000 gives 0.25, and the ratio reaches 1 once the cap
			// is hit.
			return (float)mCurrentBankGoldTotal/(float)((BankBuildingInfo)mOwner.mBuildingInfo).MaximumGoldKept;
		}
	}
}
