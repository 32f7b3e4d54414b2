/*
 * Unity component that forwards a click to ScenarioManager.SkipScenario, holding no state.
 */
using UnityEngine;

public class SkipScript : MonoBehaviour {

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked () {
        ScenarioManager.SkipScenario();
    }
}
