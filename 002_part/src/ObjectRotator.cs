/*
 * Spins its object every frame by the given degrees per second around x, y and z.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour 
{
    public float xAxis;
    public float yAxis;
    public float zAxis;
		
    void Update () 
    {		
        this.gameObject.transform.Rotate(xAxis * Time.deltaTime, yAxis * Time.deltaTime, zAxis * Time.deltaTime);
    }
	
}
