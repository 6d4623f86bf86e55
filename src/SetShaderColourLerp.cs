/*
 * Blends the named shader colour between two endpoint colours by a 0-1 value and applies it to all
 * listed renderers through one MaterialPropertyBlock; Awake applies the starting value.
 */
using UnityEngine;

public class SetShaderColourLerp : MonoBehaviour {

    [Header("Parameters")]
    [SerializeField] private string _colourName;
    [SerializeField] private Color _0Colour;
    [SerializeField] private Color _1Colour;

    [Header("Referances")]
    [SerializeField] private Renderer[] _meshRenderer;

    [Range(0,1)] [SerializeField] private float _startingValue = 1;
	private MaterialPropertyBlock materialPropertyBlock;

	private void Awake () 
	{
        for (int i = 0; i < _meshRenderer.Length; i++)
        {
            if (_meshRenderer[i] == null)
            {
                Debug.LogError("Null Mesh Renderer Referance at + " + this);
            }
        }
        materialPropertyBlock = new MaterialPropertyBlock();

        // Runs after the block is created, since SetValue writes into it.
        SetValue(_startingValue);
    }

    [Tooltip("value should have a range of 0 - 1")]
    public void SetValue(float value)
    {
        // Color.Lerp clamps value, so 0.25 gives a quarter of the way from _0Colour to _1Colour
        // and 1.5 acts as 1.
        materialPropertyBlock.SetColor(_colourName, Color.Lerp(_0Colour, _1Colour, value));

        for (int i = 0; i < _meshRenderer.Length; i++)
        {
            _meshRenderer[i].SetPropertyBlock(materialPropertyBlock);
        }

    }
}
