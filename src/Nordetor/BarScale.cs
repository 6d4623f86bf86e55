/*
 * Shows a bar's fill by writing a value into the Z scale of a referenced transform while keeping
 * its X and Y; Awake applies the starting value.
 */
using UnityEngine;

namespace Nordetor
{
    [Tooltip("UsesZ axis as Sclae")]
    public class BarScale : MonoBehaviour {

        [Header("Referances")]
        [SerializeField] private Transform _scale;
        [Range(0,1)] [SerializeField] private float _startingValue = 1;


		private void Awake () 
		{
            SetScale(_startingValue);
        }

        public void SetScale(float value)
        {
            _scale.localScale = new Vector3(_scale.localScale.x, _scale.localScale.y, value);
        }
    }
}
