/*
 * Keeps a sprite for a decor object: it deactivates the object on Start, sizes the required box
 * collider to the sprite's width and height, exposes the sprite's depth, and stacks past positions
 * so each UndoMove restores the latest one, doing nothing once the stack is empty.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent (typeof (BoxCollider))]
public class DecorHandler: MonoBehaviour
{
	private Sprite mSprite;
	public bool underCursor = false;
	private Stack<Vector3> mUndoPos = new Stack<Vector3>();

	public void Start()
	{
		gameObject.gameObject.active = false;
	}

	public void SetSprite(Sprite sp)
	{
		mSprite = sp;

		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.size = new Vector3(sp.width, sp.height, 1);
	}

	public float Z
	{
		get{ return mSprite.GetZ(); }
	}
	
	public Sprite Sprite
	{
		get{ return mSprite; }
	}
	
	public void StoreUndoPos()
	{
		mUndoPos.Push( gameObject.transform.position );
	}

	public void UndoMove()
	{
		if(mUndoPos.Count == 0){ return; }
		
		Vector3 item = mUndoPos.Pop();
		
		gameObject.transform.position = item;
	}
}
