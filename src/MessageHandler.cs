using UnityEngine;

public class MessageHandler : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Default handler accepts every message; subclasses override it.
	/// </summary>
	public virtual bool MessageReciever(MessageData data)
	{
		return true;
	}
}
