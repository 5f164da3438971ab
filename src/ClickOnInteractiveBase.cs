/*
 * Turns a single-finger tap into a click. The InteractiveBase under the finger when the touch
 * begins must be the same one under it when the touch ends, and only then does its OnClicked run.
 */
using UnityEngine;
using Utility;

public class ClickOnInteractiveBase : MonoBehaviour
{
	public Camera arCam;
	InteractiveBase downModel;
	InteractiveBase upModel;
    
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began) {
                downModel = GetRaycastHitTest(touch.position);
            }
            else if (touch.phase == TouchPhase.Ended) {
                
                upModel = GetRaycastHitTest(touch.position);
                // A press on one model that is released over another model, or over nothing, gives
                // no click; both fields are cleared after every release.
                if (upModel == downModel && downModel != null) {
                    upModel.OnClicked();
                }
                
                upModel = null;
                downModel = null;
            }
        }
	}
	
	InteractiveBase GetRaycastHitTest(Vector3 screenPoint)
	{
        Ray ray = arCam.ScreenPointToRay(screenPoint);
		RaycastHit[] hitTestResults = Physics.RaycastAll(ray);
		if(hitTestResults != null && hitTestResults.Length > 0)
		{
			// RaycastAll returns hits in no guaranteed order, so when models overlap the one
			// chosen is the first InteractiveBase in the array, not necessarily the nearest.
			foreach(RaycastHit hit in hitTestResults)
			{
                InteractiveBase modelInfo = hit.collider.gameObject.GetComponent<InteractiveBase>();
				if(modelInfo != null)
				{
					return modelInfo;
				}
			}
		}

		return null;
	}

}
