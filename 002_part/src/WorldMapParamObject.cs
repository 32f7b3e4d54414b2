/*
 * Keeps one GameObject, named after this type, alive across scene loads to carry a product
 * identifier; GetOrCreate finds it by that name or creates it.
 */
using UnityEngine;

public class WorldMapParamObject : MonoBehaviour
{
	public string productIdentifier = string.Empty;
	
	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
	
	public static WorldMapParamObject GetOrCreate() 
	{
		GameObject paramObject = GameObject.Find(typeof(WorldMapParamObject).ToString());
		if(paramObject == null) 
		{
			paramObject = new GameObject(typeof(WorldMapParamObject).ToString());
			return paramObject.AddComponent<WorldMapParamObject>();
		}
		return paramObject.GetComponent<WorldMapParamObject>();
	}
}
