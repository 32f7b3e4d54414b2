using UnityEngine;

/// <summary>
/// Bonus pickup that grants mQuantity food; with AutoUse it applies itself one second after starting,
/// otherwise it waits for a tap.
/// </summary>
public class AddGoldConsumable : BaseConsumable
{
	// Use this for initialization
	void Start () 
	{
		if(AutoUse)
		{
			Init();
		}
		else
		{
			base.Start();
		}
		
		AudioManager.PlayOneShotSFX("040_bonus_or_activation");
		
		// Consumed may already be set here, in which case no sprite, effect or collider is
		// created.
		if(!Consumed)
		{
			SpawnSprite("icon_collect_gold", mPosition, new Vector2(50f, 50f));
			
			SetAlphaTween(mSprite, 0.75f);
			InstanciateAnimationEffect("construction_complete", "particles");
			
			CreateBoxCollider();
		}
	}
	public override string GetSpriteName()
	{
		return "icon_bonus_gold";
	}
	// Update is called once per frame
	void Update () 
	{
		if(AutoUse)
		{
			// Checked every frame until DoEffect calls Destroy, so the delay is a fixed one
			// second.
			if(Time.time - mStartedTime > 1f)
			{
				DoEffect();
			}
		}
		base.Update();
	}
	
	public void OnHitByRayCast(int nbHits)
	{
		if(!AutoUse)
		{
			DoEffect();
		}
	}
	
	private void DoEffect()
	{
		ResourceManager.Instance().ChangeFoodRessource(mQuantity);
		AudioManager.PlayOneShotSFX("018_money_gained");
		Consumed = true;
        ResourceAddedFeedback.CreateFeedback(mSprite.GetCenterPosition(), "icon_count_steak", "+"+mQuantity);
        ResourceManager.Instance().StartLevelTimer(true);
		Destroy();
	}
}
