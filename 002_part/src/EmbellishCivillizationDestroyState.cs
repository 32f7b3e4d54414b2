/*
 * Destroys a civilization embellishment with the default destroy behaviour. When the embellishment
 * functionality is present, it sets its sprites for this state on entry and refreshes them on
 * every update before the base update runs.
 */
using UnityEngine;

public partial class Building : MonoBehaviour
{
	public class EmbellishCivillizationDestroyState : DefaultDestroyState
	{
		private EmbellishBaseFunctionnality mEmbellishFunctionnality;

		public EmbellishCivillizationDestroyState(Building Owner)
			: base(Owner)
		{
			mBuildingStateID = BuildingStateID.Destroy_EmbellishCivillization;
			mBuildingStateFamilyID = BuildingStateFamilyID.Destroy;
		}
		 
		public override void EnterState()
		{
			base.EnterState();
			// UpdateState skips the sprite refresh whenever this field is null.
			if(BaseFunctionnality.GetThisFunctionnality<EmbellishBaseFunctionnality>(this.mOwner.BuildingFunctionnality, out mEmbellishFunctionnality) )
			{
				mEmbellishFunctionnality.InitSpritesCorrespondingWithState(this.mBuildingStateID);
			}
		}
		public override void UpdateState()
		{
			if(mEmbellishFunctionnality != null)
			{
				mEmbellishFunctionnality.UpdateSpritesCorrespondingWithState();
			}
			base.UpdateState();
		}
	}
}
