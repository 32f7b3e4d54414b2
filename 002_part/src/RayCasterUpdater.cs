/*
 * Updates the shared RayCasterManager instance once per frame from this component.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class RayCasterUpdater : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	private void Update()
	{
		RayCasterManager.Instance().Update();
	}
}
