/*
 * A Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class CyriTiaGUIAnchor : MonoBehaviour
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
    }
}
