using UnityEngine;

public class SpriteFX : MonoBehaviour {

	public Sprite maskFX;
	
	// Use this for initialization
	private void Start () {
		SpriteRenderer spr = GetComponent<SpriteRenderer>();
		// The offset between the first UVs of the mask and the sprite goes to the shader.
		// Accessing material gives this renderer its own material instance.
		Vector2 offset = maskFX.uv[0] - spr.sprite.uv[0];
		spr.material.SetVector("_MaskOffset", new Vector4(offset.x,offset.y));
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
}
