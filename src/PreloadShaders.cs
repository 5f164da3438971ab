/*
 * Keeps an inspector-assigned shader array on a component whose Start and Update are empty.
 */
using UnityEngine;

public class PreloadShaders : MonoBehaviour
{
    public Shader[] preLoad;
    
	void Start()
    {       
	}
	
	void Update()
    {
	
	}
}
