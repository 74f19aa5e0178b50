/*
 * Switches an animated sprite between its "on" and "off" animations and remembers the last one
 * played.
 */
using UnityEngine;

public class Icon : AnimatedSprite {

	private bool _isOn = true; 
	
	public void On() {
		Play("on");
		_isOn = true;
	}

	public void Off() {
		Play("off");
		_isOn = false;
	}

	public bool isOn {
		get {
			return _isOn;
		}
		set {
			if (value == true) {			
				On();
			} else {
				Off();
			}
		}
	}
	
}
