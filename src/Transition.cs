/*
 * Runs a list of tagged TransitionNode objects on this GameObject against one shared timer. Nodes
 * are created through AddNode, which the XML parser also uses, where a "clone" element copies an
 * earlier node's settings; Init sets them all up once. Each Update advances the timer, updates
 * every node whose start time has passed, and removes nodes whose update returns false after the
 * loop. Tag lookups use the first matching node. isActive reports progress and JumpToFinish
 * fast-forwards.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class Transition : MonoBehaviour
{
	public string XMLFile;
	public Transform owner;

	private XmlElement xmlElement;

	private float timer = 0;
	private List<TransitionNode> nodes;
	/// <summary>
	/// Nodes to drop are gathered here because removing from nodes inside its foreach would throw.
	/// </summary>
	private List<TransitionNode> destroyNodes;

	private bool _initialized = false;
	private bool _active = false;

	// Use this for initialization
	void Start()
	{
		Init();
	}

	public void Init()
	{
		// Start and outside callers may both call Init; only the first call does work.
		if (_initialized) return;

		timer = 0;
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				node.Init(gameObject, owner, nodes, XMLFile);
			}
			foreach (TransitionNode node in nodes)
			{
				// Zero-duration nodes are applied at time 0 right away, so their end state shows
				// before the first frame.
				if (node.duration == 0)
				{
					node.Update(gameObject, timer);
				}
			}
		}

		_active = true;
		_initialized = true;
	}


	private void ParseXmlTransitionNode(XmlNodeList nodeList, string tag)
	{
		TransitionNode transitionNode = AddNode(tag);
		foreach (XmlNode node in nodeList)
		{
			if (node.Name != "clone")
			{
				transitionNode.ParseXmlNode(node, XMLFile);
			}
			else
			{
				// Copies from the first node whose tag equals the element text; with no match the
				// node stays unchanged.
				foreach (TransitionNode checkNode in nodes)
				{
					if (checkNode.tag == node.InnerText)
					{
						transitionNode.Clone(checkNode);
						break;
					}
				}
			}
		}
	}

	public TransitionNode AddNode(string tag)
	{
		TransitionNode node = new TransitionNode();
		node.tag = tag;
		// Both lists are created together, so destroyNodes exists whenever nodes does.
		if (nodes == null)
		{
			nodes = new List<TransitionNode>();
			destroyNodes = new List<TransitionNode>();
		}
		nodes.Add(node);
		return node;
	}

	public void CommitNode(TransitionNode node)
	{
		// Nodes committed before Init are set up by Init's own loop instead.
		if (!_initialized)
		{
			return;
		}
		node.Init(gameObject, owner, nodes, XMLFile);
	}

	public void ActivateNode(string tag)
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				if (node.tag == tag)
				{
					// Restarts the first node with this tag from the current timer value.
					node.Reset(gameObject, timer);
					break;
				}
			}
		}
	}

	public void DeactivateNode(string tag)
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				if (node.tag == tag)
				{
					node.Stop();
					break;
				}
			}
		}
	}

	public void Reset()
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				node.Stop();
			}
			// The timer is only rewound when nodes exist.
			timer = 0;
		}
	}

	public void DeactivateAllNodes()
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				node.Stop();
			}
		}
	}

	public bool IsNodeActive(string tag)
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				if (node.tag == tag)
				{
					return node.active;
				}
			}
		}
		return false;
	}

	public TransitionNode GetNode(string tag)
	{
		if (nodes != null)
		{
			foreach (TransitionNode node in nodes)
			{
				if (node.tag == tag)
				{
					return node;
				}
			}
		}
		return null;
	}

	public bool SetNodeTarget(string tag, Vector3 pos)
	{
		TransitionNode node = GetNode(tag);
		if (node != null)
		{
			node.target = pos;
			return true;
		}
		return false;
	}

	// Update is called once per frame
	void Update()
	{
		if (nodes != null && nodes.Count > 0)
		{
			timer += Time.deltaTime;
			_active = false;
			foreach (TransitionNode node in nodes)
			{
				// Nodes with a negative start time are skipped entirely.
				if (node.startTime >= 0 && timer >= node.startTime)
				{
					if (!node.Update(gameObject, timer))
					{
						if (node.debug)
							Utils.LogError("remove node:" + node.tag + ": " + XMLFile);
						destroyNodes.Add(node);
					}
					// After the loop, _active holds the unfinished state of the last node updated
					// this frame.
					_active = (node != null) && !node.finished;
				}
			}
			while (destroyNodes.Count > 0)
			{
				nodes.Remove(destroyNodes[0]);
				destroyNodes.RemoveAt(0);
			}
		}
	}

	public bool isActive
	{
		get { return _active; }
	}

	/// <summary>
	/// Adds 10 s per step and runs Update until isActive turns false or no nodes remain; a node
	/// that never finishes keeps this looping.
	/// </summary>
	public void JumpToFinish()
	{
		while (isActive && nodes != null && nodes.Count > 0)
		{
			timer += 10;
			Update();
		}
	}

	public void ClearAllNode()
	{
		if (nodes != null)
		{
			// Only the list is emptied; the timer and the initialised flag keep their values.
			nodes.Clear();
		}
	}
}

public class TargetNode
{
	public string tag;
	public TransitionNode node;
	public bool resetLoop;
	public int loop;
	public int loopCount = 0;
}
