/*
 * Quits the application when its box collider receives the OnHitByRayCast message.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SurveyClick : MonoBehaviour
{
	void OnHitByRayCast(int hits)
	{
        Application.Quit();
	}
}
