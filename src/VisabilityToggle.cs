/*
 * Hides its GameObject at Start and schedules it to reappear after a short delay.
 */
using UnityEngine;

public class VisabilityToggle : MonoBehaviour {

    [SerializeField] private float _dealy = 0.01f;

	private void Start ()
	{
        gameObject.SetActive(false);
        Invoke("ReActivate", _dealy);
    }
    private void ReActivate() { gameObject.SetActive(true); }
}
