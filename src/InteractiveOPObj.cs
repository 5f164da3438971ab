/*
 * Holds the scale limits and starting pose used by touch manipulation, and can place the object in
 * front of a camera facing it. Start turns the limits into absolute values and records the initial
 * local scale and position. Set2LookAtObj then treats that position as offsets along the camera's
 * right, up and forward axes.
 */
using UnityEngine;

public class InteractiveOPObj : MonoBehaviour
{
    Camera lookAtCamera;

    public Camera LookAtCamera
    {
        get {
            return lookAtCamera;
        }
        set {
            lookAtCamera = value;
        }
    }
    
    public float MaxScale = 2.0f;
    public float MinScale = 0.5f;

    Vector3 initScaled = Vector3.one;
    Vector3 initPosition = Vector3.zero;
    
    // Use this for initialization
	void Start ()
    {
        // This makes the limits absolute. With a starting scale of 0.4 and the defaults, MaxScale
        // becomes 0.8 and MinScale becomes 0.2.
        MaxScale *= transform.localScale.x;
        MinScale *= transform.localScale.x;
        
        initScaled = transform.localScale;
        initPosition = transform.localPosition;
    }
    
    public void Set2LookAtObj()
    {
        if (LookAtCamera)
        {
            this.gameObject.SetActive(true);
            transform.position = LookAtCamera.transform.position;

            transform.position = LookAtCamera.transform.position + LookAtCamera.transform.forward * initPosition.z + LookAtCamera.transform.right * initPosition.x + LookAtCamera.transform.up * initPosition.y;
            
            if(initScaled.x != 0)
                transform.localScale = initScaled;

            LookAtY();
        }
    }
    
    public void LookAtY()//y轴可转动，xz无旋转
    {
        // The target shares the object's own height, so the object turns only about y.
        Vector3 forwardPos = new Vector3(LookAtCamera.transform.position.x, transform.position.y, LookAtCamera.transform.position.z);
        transform.LookAt(forwardPos, Vector3.up);
    }
    
    public void LookAtXYZ()//xyz全旋转
    {
        if (LookAtCamera != null)
        {
            transform.LookAt(LookAtCamera.transform.position);
        }
    }
    
    // Update is called once per frame
    void Update ()
    {
	}
}
