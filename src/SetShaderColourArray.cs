/*
 * Picks a preset colour by index and applies it to the named shader property of every listed
 * renderer through one shared MaterialPropertyBlock, leaving the materials themselves unchanged.
 */
using UnityEngine;

public class SetShaderColourArray : MonoBehaviour {

    [Header("Parameters")]
    [SerializeField] private string _colourName;
	/// <summary>
	/// HDR-capable colours with alpha, chosen by SetColour's index.
	/// </summary>
	[SerializeField, ColorUsage(true, true)] private Color[] _colours;

    [Header("Referances")]
    [SerializeField] private Renderer[] _meshRenderer;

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
    }

    public void SetColour(int index)
    {
        // An index outside the array throws before any renderer is updated.
        materialPropertyBlock.SetColor(_colourName, _colours[index]);

        for (int i = 0; i < _meshRenderer.Length; i++)
        {
            _meshRenderer[i].SetPropertyBlock(materialPropertyBlock);
        }

    }
}
