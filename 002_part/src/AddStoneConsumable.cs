using UnityEngine;

/// <summary>
/// Bonus pickup that grants mQuantity stone, either one second after starting with AutoUse or on tap.
/// </summary>
public class AddStoneConsumable : BaseConsumable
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
		
		AudioManager.PlayOneShotSFX("043_bonus_pierre_activation");
		
		// Unlike the gold pickup, the sprite is spawned even when Consumed is already set.
		SpawnSprite("icon_collect_stone", mPosition, new Vector2(50f, 50f));
		
		SetAlphaTween(mSprite, 0.75f);
		InstanciateAnimationEffect("construction_complete", "particles");
        CreateBoxCollider();
		
		mGlowParticules = (GameObject) GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/ParticulesPlaceHolder"));
		// Sprite coordinates have y pointing down, so y is negated for world space; z -700 keeps
		// the glow in front of the scene.
		mGlowParticules.transform.position = new Vector3(mSprite.GetCenterPosition().x , - mSprite.GetCenterPosition().y , -700);

	}
	
	public override string GetSpriteName()
	{
		return "icon_bonus_stone";
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(AutoUse)
		{
			// Fires once the pickup is one second old; DoEffect destroys it, so it does not
			// repeat.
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
        
        ResourceManager.Instance().ChangeStoneRessource(mQuantity);
        AudioManager.PlayOneShotSFX("019_stone_gained");
        Consumed = true;
        ResourceAddedFeedback.CreateFeedback(mSprite.GetCenterPosition(), "icon_count_rock", "+"+mQuantity);
        ResourceManager.Instance().StartLevelTimer(true);
        Destroy();
	}
}
