/*
 * Tints a set of renderers by writing one colour into a shared MaterialPropertyBlock and applying
 * it to each renderer, so the material assets stay unchanged; null renderers only log a warning.
 */
using UnityEngine;

public class SetShaderColour : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private string _colourName;

    [Header("Referances")]
    [SerializeField] private Renderer[] _meshRenderer;

    /// <summary>
    /// Created in Awake, so SetColour must not run before Awake.
    /// </summary>
    private MaterialPropertyBlock materialPropertyBlock;

    private void Awake()
    {
        materialPropertyBlock = new MaterialPropertyBlock();
    }

    public void SetColour(Color color)
    {
        materialPropertyBlock.SetColor(_colourName, color);

        for (int i = 0; i < _meshRenderer.Length; i++)
        {
            if (_meshRenderer[i] != null)
            {
                _meshRenderer[i].SetPropertyBlock(materialPropertyBlock);
            }
            else
            {
                Debug.LogWarning("Material Renderer Null at " + transform.gameObject.name + "  | " + this);
            }
        }
    }
}
