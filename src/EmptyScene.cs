/*
 * Immediately loads the scene named "Loading" when this object starts.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour
{	
	void Start()
	{
        Application.LoadLevel("Loading");
    }
}
