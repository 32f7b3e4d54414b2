/*
 * On Start it finds the AutoAdjustingCamera, records its starting position, attaches a UnityTween
 * to it and caches the world map GUI. All of these are kept in protected fields, and the virtual
 * Update is empty so a subclass can override it.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class WorldMapPageSwitcher : MonoBehaviour
{
	protected UnityTween mTweenComponent;

	protected GameObject mCamObject;

	protected WorldMapGUI mWorlMapGUI;

	protected bool mClicked;

	protected Vector3 mOriginalPosition = new Vector3(0f, 0f, 0f);

	private void Start()
	{
		mCamObject = GameObject.Find("AutoAdjustingCamera");
		mOriginalPosition = mCamObject.transform.position;
		mTweenComponent = mCamObject.AddComponent<UnityTween>();
		mWorlMapGUI = GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>();
	}

	public virtual void Update()
	{
	}
}
