/*
 * One selectable bonus button in a row of choices. It draws its sprite at its transform with Y
 * negated and rebuilds it whenever the transform moves. A raycast hit toggles a pressed overlay
 * and records the icon's index in ConsumablesManager.SelectedBonus, or -1 when deselected. Each
 * frame, an enabled icon whose index no longer matches SelectedBonus drops its overlay, so only
 * the last icon tapped shows as pressed.
 */
using UnityEngine;

public class ConsumableChoiceIcon : MonoBehaviour 
{
	public int index;
	public bool Disabled = false;
	public string SpriteName;
	public Vector3 mColliderSize = new Vector3(120, 140, 1);
	
	private Sprite NomralSprite;
	private Sprite SelectedSprite;
	private Sprite DisabledSprite;
	private Sprite OverSprite;
	private bool isMoving;

	public Vector3 mOldPos = Vector3.zero;
	// Use this for initialization
	void Start () 
	{
		NomralSprite = CreateSprite(SpriteName);
		NomralSprite.SetDrawLayer(5);
		gameObject.AddComponent<BoxCollider>().size = mColliderSize;
		// The collider is shifted down by 20 to match the +20 sprite Y offset used for the
		// overlays, since sprite Y is the negated world Y.
		gameObject.GetComponent<BoxCollider>().center = new Vector3(0,-20);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Movement rebuilds the normal sprite at the new place and frees the selected and disabled
		// overlays, but not the rollover. While isMoving is set, no rollover is created.
		if(transform.position != mOldPos)
		{
			FreeSprites();
			NomralSprite = CreateSprite(SpriteName);
			NomralSprite.SetDrawLayer(5);
			mOldPos = transform.position;
			isMoving = true;
		}
		else
		{
			
			isMoving = false;
			// The disabled overlay is made only once and drawn in front of the icon on layer 10.
			if(Disabled && DisabledSprite == null && transform.position == mOldPos)
			{
				DisabledSprite = CreateSprite("bonus_button_disabel");
				DisabledSprite.SetCenterPosition(transform.position.x, - transform.position.y + 20);
				DisabledSprite.SetZ(transform.position.z - 10);
				DisabledSprite.SetDrawLayer(10);

			}
			if(!Disabled)
			{
				if(ConsumablesManager.Instance().SelectedBonus != index)
				{
					if(SelectedSprite != null)
					{
						SelectedSprite.FreeSprite();
						SelectedSprite = null;
					}
				}
			}
		}
	}
	
	public void OnHitByRayCast(int nbHits)
	{
		if(!Disabled)
		{
			AudioManager.PlayOneShotSFX("012_gui_button_click");
			// The first tap selects the icon; a second tap on the same icon clears the selection.
			if(SelectedSprite == null)
			{
				SelectedSprite = SpriteSet.InstanciateSprite("bonus_button_down");
				SelectedSprite.SetCenterPosition(transform.position.x, - transform.position.y + 20);
				SelectedSprite.SetZ(NomralSprite.GetZ() + 10);
				SelectedSprite.SetDrawLayer(4);
				ConsumablesManager.Instance().SelectedBonus = index;
			}
			else
			{
				SelectedSprite.FreeSprite();
				SelectedSprite = null;
				
				ConsumablesManager.Instance().SelectedBonus = -1;
			}
		}
	}
	void OnMouseOver()
	{
		// Rollover appears only on an enabled, unselected, still icon, and is removed once the
		// icon becomes selected.
		if(!Disabled && SelectedSprite == null && OverSprite == null && !isMoving)
		{
			OverSprite = CreateSprite("bonus_button_rollover");
			OverSprite.SetCenterPosition(transform.position.x, - transform.position.y + 20);
			OverSprite.SetZ(transform.position.z - 10);
		}
		else if(OverSprite != null && SelectedSprite != null)
		{
			OverSprite.FreeSprite();
			OverSprite = null;
		}
	}
	
	void OnMouseExit()
	{
		if(OverSprite != null)
		{
			OverSprite.FreeSprite();
			OverSprite = null;
		}
	}
	
	void OnDestroy()
	{
		// Sets the render queue of the normal sprite's manager material before the sprites are
		// freed.
		NomralSprite.manager.renderer.material.renderQueue = 3999;
		FreeSprites();
	}
	
	void FreeSprites()
	{
		if(NomralSprite != null)
		{
			NomralSprite.FreeSprite();
			NomralSprite = null;
		}
		
		if(SelectedSprite != null)
		{
			SelectedSprite.FreeSprite();
			SelectedSprite = null;
		}
		
		if(DisabledSprite != null)
		{
			DisabledSprite.FreeSprite();
			DisabledSprite = null;
		}
	}
	private Sprite CreateSprite(string spriteName)
	{
		Sprite tSprite = SpriteSet.InstanciateSprite(spriteName);

		tSprite.SetCenterPosition(transform.position.x, - transform.position.y);
		tSprite.SetZ(transform.position.z);
		
		return tSprite;
	}
}
