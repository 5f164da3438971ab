/*
 * Lets touch gestures change one bound InteractiveOPObj every frame. One finger drags it across a
 * camera-facing plane at its own depth. Two fingers pinch to scale it within its MinScale and
 * MaxScale. Three fingers spin it about its up axis when finger 0 moves sideways. The target is
 * picked when finger 0 begins and dropped when finger 0 ends, and the hit test returns
 * bindInterObj wherever the finger lands. Touches over UI elements are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickOnInteractiveObj : MonoBehaviour
{
	public Camera arCam;
	public InteractiveOPObj bindInterObj;

	InteractiveOPObj interObj;

	// Use this for initialization
	void Start ()
    {
        
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Ifi端触屏测试
        UpdateMSR();
    }
    
    Vector3 moveOffset = Vector3.zero;
    /// <summary>
    /// Last stored screen positions of fingers 0, 1 and 2; each index is set when that finger
    /// begins, and the pinch and rotate paths overwrite it after each step.
    /// </summary>
    Vector3[] tchBeginPositions = new Vector3[3];
    /// <summary>
    /// World position of the object when the one-finger drag began; the drag is worked out from
    /// this fixed anchor, not from the previous frame.
    /// </summary>
    Vector3 moveTchObjPosition;

    void UpdateMSR()
    {
        // When an EventSystem exists and the first touch is over a UI object, the whole update is
        // skipped for that frame. With no touches, id -1 checks the mouse pointer instead.
        if (EventSystem.current && EventSystem.current.IsPointerOverGameObject(Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1))
            return;

        if (Input.touchCount > 0) {
            if (Input.touchCount == 1) {
                Touch touch0 = Input.GetTouch(0);
                
                if (touch0.phase == TouchPhase.Began) {
                    tchBeginPositions[0] = touch0.position;
                    // The hit test ignores the point and returns bindInterObj, so a drag can start
                    // anywhere on screen; if bindInterObj is unset, nothing moves.
                    interObj = GetRaycastHitTest(tchBeginPositions[0]);
                    
                    if (interObj != null) {
                        moveTchObjPosition = interObj.transform.position;
                    }
                }else if (touch0.phase == TouchPhase.Moved) {
                    if (interObj != null) {
                        // Camera-space depth of the object's start position, so both screen points
                        // unproject onto the same plane as the object.
                        float camDepth = arCam.WorldToScreenPoint(moveTchObjPosition).z;
                        // worldOffset is the gap between the object and the point where the first
                        // touch lands on that plane, and adding it keeps the grabbed point under
                        // the finger. For example, if the start touch maps to (1,0,5) and the
                        // object was at (1.2,0,5), the offset is (0.2,0,0), and a finger now
                        // mapping to (2,0,5) puts the object at (2.2,0,5).
                        Vector3 worldOffset = moveTchObjPosition - arCam.ScreenToWorldPoint(
                            new Vector3(tchBeginPositions[0].x, tchBeginPositions[0].y, camDepth)
                        );

                        interObj.transform.position = worldOffset + arCam.ScreenToWorldPoint(
                            new Vector3(touch0.position.x, touch0.position.y, camDepth)
                        );
                    }
                }else if (touch0.phase == TouchPhase.Ended) {
                    interObj = null;
                }
                
            }else if (Input.touchCount == 2) {
                
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);
                
                // If finger 0 is already held from a one-finger gesture, interObj carries over; it
                // is picked again only when finger 0 begins in this same frame.
                if (touch0.phase == TouchPhase.Began) {
                    tchBeginPositions[0] = touch0.position;
                    interObj = GetRaycastHitTest(tchBeginPositions[0]);
                }else if (touch0.phase == TouchPhase.Ended) {
                    interObj = null;
                }

                // Finger 1's stored position is set only when it begins, so the first pinch step
                // measures from where it touched down.
                if (touch1.phase == TouchPhase.Began) {
                    tchBeginPositions[1] = touch1.position;
                }

                if (interObj != null) {
                    if (touch0.phase == TouchPhase.Moved || 
                        touch1.phase == TouchPhase.Moved)
                    {
                        // The scale step is the change in finger spread since the stored
                        // positions, divided by a third of the screen width. For example, on a
                        // 1080-pixel-wide screen, spreading from 300 to 390 pixels adds 90/360 =
                        // 0.25 to every axis.
                        float tchBeginsDist = get2PointDist(tchBeginPositions[0], tchBeginPositions[1]);
                        Vector3 posTouch0 = touch0.position;
                        Vector3 posTouch1 = touch1.position;
                        float posPointDist = get2PointDist(posTouch0, posTouch1);
                        
                        float scalar = ((posPointDist - tchBeginsDist) / (Screen.width / 3f)); 
                        interObj.transform.localScale += new Vector3(scalar, scalar, scalar);
                        // Only the x axis is tested against the limits, and clamping sets all
                        // three axes to the limit. The limits were already multiplied by the
                        // starting scale in InteractiveOPObj.Start.
                        if (interObj.transform.localScale.x > interObj.MaxScale)
                        {
                            interObj.transform.localScale = new Vector3(
                                interObj.MaxScale,
                                interObj.MaxScale,
                                interObj.MaxScale
                            );
                        }else if (interObj.transform.localScale.x < interObj.MinScale){
                            interObj.transform.localScale = new Vector3(
                                interObj.MinScale,
                                interObj.MinScale,
                                interObj.MinScale
                            );
                        }

                        // Storing the current positions makes the next frame's step relative to
                        // this frame, so each frame adds only the newest change in spread.
                        tchBeginPositions[0] = posTouch0;
                        tchBeginPositions[1] = posTouch1;
                    }
                }
            }else if (Input.touchCount == 3) {
                
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);
                Touch touch2 = Input.GetTouch(2);

                if (touch0.phase == TouchPhase.Began) {
                    tchBeginPositions[0] = touch0.position;
                    interObj = GetRaycastHitTest(tchBeginPositions[0]);
                }else if (touch0.phase == TouchPhase.Ended) {
                    interObj = null;
                }

                if (touch1.phase == TouchPhase.Began) {
                    tchBeginPositions[1] = touch1.position;
                }
                
                if (touch2.phase == TouchPhase.Began) {
                    tchBeginPositions[2] = touch2.position;
                }

                if (interObj != null) {
                    if (touch0.phase == TouchPhase.Moved ||
                        touch1.phase == TouchPhase.Moved ||
                        touch2.phase == TouchPhase.Moved
                    ) {
                        Vector3 posTouch0 = touch0.position;

                        // Only finger 0's horizontal motion drives rotation, and a third of the
                        // screen width equals 360 degrees; moving left gives a positive angle. For
                        // example, on a screen 1080 pixels wide, moving 36 pixels left gives
                        // 36/360*360 = 36 degrees.
                        float offset = tchBeginPositions[0].x - touch0.position.x;
                        offset = offset / (Screen.width / 3f) * 360f;

                        interObj.transform.Rotate(interObj.transform.up, offset);
                        tchBeginPositions[0] = posTouch0;
                    }
                }
            }
        }
    }

    //-----------------------------------------------------------------

    InteractiveOPObj GetRaycastHitTest(Vector3 screenPoint)
    {
        // The screen point is not used; every hit test yields bindInterObj, which may be null.
        return bindInterObj;
    }

    /// <summary>
    /// Euclidean distance in pixels; the Vector3 touch positions passed in are narrowed to x and y.
    /// </summary>
    float get2PointDist(Vector2 oP1, Vector2 oP2)
    {
        return Mathf.Sqrt(
            (oP1.x - oP2.x) * (oP1.x - oP2.x) + 
            (oP1.y - oP2.y) * (oP1.y - oP2.y)
        );
    }
}
