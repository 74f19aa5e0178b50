/*
 * Holds one world's name, picture and animator for the carousel; SetupPrefab must run before
 * Selected or Disable.
 */
using UnityEngine;

public class WorldTransitionSlot : MonoBehaviour {
	
	public TextMesh Text;
	public SpriteRenderer Picture;
	public string[] MapName;
	public Sprite[] MapPicture;
	
	public int MapNumber;
	
	private Animator anim;

	void Start () {

	}
	
	/// <summary>
	/// i is zero-based, and MapNumber is i+1. The placeholder text stays when the name is empty.
	/// </summary>
	public void SetupPrefab(int i) {
		anim = transform.FindChild("Anim").GetComponent<Animator>();
		MapNumber = i + 1;
		Text.text = "I need a name";
		if(!string.IsNullOrEmpty(MapName[i])) {
			Text.text = MapName[i];
		}
		if(MapPicture[i]) {
			Picture.sprite = MapPicture[i];
		}
	}
	
	public void Selected(bool b = true) {
		anim.SetBool ("isSelected", b);
	}
	
	public void Disable() {
		anim.SetTrigger("Disabled");
	}
}
