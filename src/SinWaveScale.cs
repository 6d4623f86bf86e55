/*
 * Pulses the object's scale along a sine wave around the scale captured at Start, with each axis
 * weighted by its own multiplier.
 */
using UnityEngine;

public class SinWaveScale : MonoBehaviour {

    [Header("Scalar")]
    [SerializeField] private Vector3 _scaleMultiply;
    [SerializeField] private float _amplitude;
    [SerializeField] private float _period;
    private Vector3 startingScale = Vector3.zero;

    // Start is called before the first frame update
    void Start () {
        startingScale = transform.localScale;
    }
	
	// Update is called once per frame
	void Update () {
        // factor runs from 0 to _amplitude; with amplitude 0.2 and multiplier 1, an axis swings
        // between 1x and 1.2x its starting size.
        float factor = 0.5f * (Mathf.Sin(_period * Time.time) + 1) * _amplitude;
        transform.localScale = new Vector3(startingScale.x + (startingScale.x * _scaleMultiply.x * factor), startingScale.y + (startingScale.y * _scaleMultiply.y * factor), startingScale.z + (startingScale.z * _scaleMultiply.z * factor));
    }
}
