/*
 * Destroys its GameObject on Awake unless running inside the Unity Editor.
 */
using UnityEngine;

public class HideInAplication : MonoBehaviour {

    private void Awake()
	{
		if(Application.isEditor == false) { Destroy(gameObject); }
	}
}
