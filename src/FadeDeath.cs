/*
 * Floats an effect upward at one unit per second while fading its sprites to transparent over one
 * second, then destroys it after one second.
 */
using UnityEngine;

public class FadeDeath : MonoBehaviour {

    public SpriteRenderer[] Sprites; 
	
    Vector3 pos;
    Color _useColor;

	void Start ()
    {
        Destroy(gameObject, 1.0f);
        pos = transform.localPosition;

        // Needs a parent with a Renderer, whose material colour seeds the fade.
        _useColor = transform.parent.GetComponent<Renderer>().material.color;
	}
	
	void Update ()
    {
        pos += new Vector3(0.0f, 1.0f * Time.deltaTime, 0.0f);
        transform.localPosition = pos;

        _useColor.a -= Time.deltaTime * 1.0f;

        foreach (var item in Sprites)
        {
            // The sprite named "MusicIcon" takes the parent's full colour. The others keep their
            // own RGB and take only the alpha.
            if (item.name != "MusicIcon")
            {
                var color = item.color;
                color.a = _useColor.a;
                item.color = color;
            } else
            {
                item.color = _useColor;
            }
        }
    }
}
