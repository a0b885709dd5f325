/*
 * Jitters the material's texture tiling to random values each frame while Reference has children.
 * Otherwise it holds a fixed 3 by 1 tiling.
 */
using UnityEngine;

public class FuzzyTexture : MonoBehaviour {

    Material _thisMaterial;
    public Transform Reference;
    public Vector2 MinMaxX = new Vector2(3.0f, 4.0f);
    public Vector2 MinMaxY = new Vector2(40.0f, 50.0f);

    void Start ()
    {
        // Reading material creates a per-renderer copy, which OnDestroy destroys.
        _thisMaterial = GetComponent<Renderer>().material;
    }

    void OnDestroy()
    {
        Destroy(_thisMaterial);
    }

    void Update ()
    {
        float _x = 3.0f;
        float _y = 1.0f;

        if (Reference.childCount > 0)
        {
            _x = Random.Range(MinMaxX.x, MinMaxX.y);
            _y = Random.Range(MinMaxY.x, MinMaxY.y);
        }

        _thisMaterial.mainTextureScale = new Vector2(_x, _y);
    }
}
