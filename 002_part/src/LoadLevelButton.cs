/*
 * Creates numbered level buttons from a prefab. OnButtonInit turns off TextFromLocal and writes
 * the level number as the label, and a click loads that level by number.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class LoadLevelButton : MonoBehaviour
{
	public int Level = 1;

	private void OnButtonClicked()
	{
		LoadLevelHelper.LoadLevel(this.Level);
	}

	private void OnButtonInit()
	{
		base.GetComponent<Button>().textLabel.TextFromLocal = false;
		base.GetComponent<Button>().textLabel.Text = this.Level.ToString();
	}

	public static GameObject CreateLoadLevelButton(int level)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/LoadLevelButton")) as GameObject;
		gameObject.GetComponent<LoadLevelButton>().Level = level;
		gameObject.name = "LoadLevelButton" + level;
		return gameObject;
	}
}
