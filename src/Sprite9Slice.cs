/*
 * Builds a nine-slice frame from nine sprites while editing. The slices are in row-major order:
 * 0-2 top, 3-5 middle, 6-8 bottom. OnGUI rebuilds the child objects when the sprites are set and
 * fewer than nine children exist. Resize then stretches the edges and centre to Width and Height,
 * and UpdatePosition lays the slices out from the first slice's size. Commit runs those last two
 * steps on demand.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Sprite9Slice : MonoBehaviour {
	public float Width = 0;
	public float Height = 0;
	public Sprite[] sps = new Sprite[9];
	public Transform[] Sliceds = new Transform[9];
	private float baseWidth, baseHeight;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	void OnGUI()
	{
		// Does nothing in play mode, so slices are only rebuilt in the editor.
		if (Application.isPlaying)
			return;
		// Requires all nine sprites (checked through slot 8). The rebuild runs only while fewer
		// than nine children exist, so existing slices are kept.
		if (sps != null && sps.Length == 9 && sps[8] != null && transform.childCount < 9)
		{
			while (transform.childCount > 0) 
			{
				Transform trans = transform.GetChild(0);
				trans.parent = null;
				DestroyImmediate(trans.gameObject,true);
			}
			
			for(int i = 0; i < 9; i++)
			{
				GameObject go = new GameObject("Sprite " + i);
				
				SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
				sr.sprite = sps[i];
				Debug.Log("Item " + i + " " + go.name);
				go.transform.parent = this.transform;
				
				Sliceds[i] = go.transform;
				// Temporary grid placement: column i % 3 and row i / 3, both from the slice's own
				// size. UpdatePosition overwrites it.
				go.transform.localPosition = new Vector3(sps[i].rect.width * (i % 3),-sps[i].rect.height * (int) (i / 3f), 0);
				go.transform.localScale = Vector3.one;
			}
			
			baseWidth = sps[4].rect.width;
			baseHeight = sps[4].rect.height;
			
			Debug.Log("Base Width " + baseWidth);
		}
		Resize();
		UpdatePosition();
	}
	
	public void Commit()
	{
		Resize();
		UpdatePosition();
	}
	
	private void Resize()
	{
		if (Sliceds == null || Sliceds.Length != 9 || Sliceds[8] == null)
			return;
		
		float scalex, scaley;
		
		// Scales relative to the centre sprite. For example, Width 100 over a 20-pixel-wide centre
		// gives scalex 5; corners keep unit scale.
		scalex = Width / (float) sps[4].rect.width;
		scaley = Height / (float) sps[4].rect.height;
		
		
		Sliceds[7].localScale = Sliceds[1].localScale = new Vector3(scalex, 1, 1);
		Sliceds[5].localScale = Sliceds[3].localScale = new Vector3(1, scaley, 1);
		
		Sliceds[4].localScale = new Vector3(scalex,scaley,1);
	}
	
	private void UpdatePosition()
	{
		if (Sliceds == null || Sliceds.Length != 9 || Sliceds[8] == null)
			return;
		for (int i = 0; i < 9; i++)
		{	
			float xOffset = 0.0f;
			float yOffset = 0.0f;
			
			// The offsets use slice 0's size. With a 16-pixel corner and Width 100, the columns
			// land at x = 0, 16 and 116.
			Rect rect = Sliceds[0].GetComponent<SpriteRenderer>().sprite.rect;
			if (i == 1 || i == 4 || i == 7)
				xOffset = rect.width;
			if (i == 2 || i == 5 || i == 8)
				xOffset = rect.width + Width;
			
			if (i == 3 || i == 4 || i == 5)
				yOffset = rect.height;
			if (i == 6 || i == 7 || i == 8)
				yOffset = rect.height + Height;
			
			Sliceds[i].transform.localPosition = new Vector3(xOffset, -yOffset, 0);
		}
	}
}
