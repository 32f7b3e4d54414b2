/*
 * On Start, moves the camera object under AttachTo, resets its local position, turns it 270
 * degrees about Y and gives its iPhoneCameraAutoRotator the same Euler angles. ShowBag and HideBag
 * switch the bag object's renderer on and off.
 */
using UnityEngine;

public class Priest : MonoBehaviour 
{
    public GameObject CamObj;
    public GameObject AttachTo;
    public GameObject BagObj;
    void Start () 
    {
        Vector3 EulerRotation = new Vector3(0,270,0);
        
        CamObj.transform.parent = AttachTo.transform;     
        CamObj.transform.localPosition = new Vector3(0,0,0);
        CamObj.transform.localRotation = Quaternion.Euler(EulerRotation);
        CamObj.GetComponent<iPhoneCameraAutoRotator>().Euler = EulerRotation;
	}
    public void ShowBag()
    {
        BagObj.renderer.enabled = true;
    }
    public void HideBag()
    {
        BagObj.renderer.enabled = false;
    }
}
