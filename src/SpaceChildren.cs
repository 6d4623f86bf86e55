/*
 * Every frame, lays the children out along local X, centred on this transform and spaced a fixed
 * interval apart, and sets their Y and Z to zero.
 */
using UnityEngine;

public class SpaceChildren : MonoBehaviour {

    [SerializeField] private float _intervil = 0.5f;

	void Update () 
	{
        // With one child or none there is nothing to spread, and the fraction below would divide
        // by zero.
        if (transform.childCount <= 1) { return; }
        // Four children at 0.5 span -0.75 to 0.75, so neighbours stand one interval apart.
        float totalDistance = (transform.childCount - 1) * _intervil;
        float firstDistance = -(totalDistance/2);
        float lastDistance = totalDistance / 2;

        for(int i = 0; i < transform.childCount; i++)
		{
            float distance = Mathf.Lerp(firstDistance, lastDistance, (float)i / (transform.childCount - 1));

            transform.GetChild(i).transform.localPosition = new Vector3(distance, 0, 0);
        }
	}
}
