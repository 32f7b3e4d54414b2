/*
 * When the command line selects no-network mode, replaces the attached GUIText with a warning
 * listing the editor features that mode lacks.
 */
using UnityEngine;

public class NoNetworkWarning : MonoBehaviour
{
    public NoNetworkWarning()
    {
    }
	
    void Start()
    {
		if (CommandLineArguments.isNoNetwork())
		{
			GetComponent<GUIText>().text = "You are using the level editor, in no network mode, \nyou will have to commit and possibly merge your levels manually.\n\nSome functionnality are not available : \n   - Remove Level\n   - Move Level up or down";
		}
    }
}
