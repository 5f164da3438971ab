using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{  
    public ProgressBar() { 
        
    }

    // Use this for initialization
    void Start() {
        
    }
	
	// Update is called once per frame
	void Update () {
        
    }
}
