/*
 * Remembers the last radio button reported as selected. On click it sends the scenario's play
 * trigger, then forwards the click to that button.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class PlayLevelButton : MonoBehaviour
{
	private GameObject selectedButton;

	private void OnButtonClicked()
	{
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.PlayClicked());
		selectedButton.SendMessage("OnButtonClicked");
	}

	private void RadioButtonIsSelected(object obj)
	{
		selectedButton = (obj as RadioButton).gameObject;
	}
}
