/*
 * Keeps an inspector-ordered MonoBehaviour queue. GetQueueItem returns the first entry that is a
 * T, so earlier entries win; null entries fail the type test, and the method returns null when
 * nothing matches.
 */
using UnityEngine;

public class ExecutionOrder : MonoBehaviour {

	public MonoBehaviour[] queue;
	
	public T GetQueueItem<T>() where T : MonoBehaviour
	{
		foreach(MonoBehaviour item in queue)
		{
			if (item is T) return item as T;
		}
		
		return null;
	}
}
