/*
 * Holds registered sprites and calls Transform on each one every frame; it survives scene loads,
 * and other code reaches it by finding the object named SpriteUpdater.
 */
using UnityEngine;
using System.Collections;

public class SpriteUpdater : MonoBehaviour
{
	private ArrayList mSprites = new ArrayList();
	
	public SpriteUpdater() {}
	
	public void Start()
	{
		DontDestroyOnLoad( this );
	}
	
	public void Update()
	{
		foreach(Sprite s in mSprites)
		{
			s.Transform();
		}
	}
	
	public void AddSprite(Sprite s)
	{
		mSprites.Add( s );
	}

	public void RemoveSprite(Sprite s)
	{
		mSprites.Remove( s );
	}
	
	public void Clear()
	{
		mSprites.Clear();
	}
	
	public static SpriteUpdater Instance()
	{
		return GameObject.Find( "SpriteUpdater" ).GetComponent<SpriteUpdater>();
	}
}
