/*
 * Shows one level node on the map and picks its look from the node id. updateNodeSprite chooses a
 * sprite name based on whether the id is the coming-soon node, a gate level, or a puzzle level
 * with a given objective, and stores that name in nodeSprite. setButtonDisable swaps in grey or
 * skull variants while the node is disabled and puts nodeSprite back when it is enabled, so
 * updateNodeSprite has to run first or the lightblue default shows. Boss nodes, found by the
 * DefeatBoss objective, also get their own framing and reveal animation.
 */
using UnityEngine;

public class ButtonWithStar : BaseButtonWithStar
{
	[HideInInspector]
	public Animator BoosterChestAnim;
	
	/// <summary>
	/// Last sprite name picked by updateNodeSprite; setButtonDisable reuses it when the node is
	/// enabled again.
	/// </summary>
	private string  nodeSprite = "lightblue";
	
	public void SetRibbonShown(bool value)
	{
		// Does nothing when the node has no Anim/Ribbon child.
		Transform rb = transform.FindChild("Anim/Ribbon");
		if(rb != null)
			rb.gameObject.SetActive(value);
	}
	
    protected override void updateNodeSprite(int id)
    {
		// Reset on each call. The coming-soon node, and any ids above it that aren't gate levels,
		// keep this lightblue default.
		nodeSprite = "lightblue";

        if(id == LevelDataManager.ComingSoonNodeId )
        {
			transform.FindChild("Anim/Sprite").gameObject.SetActive(false);
			transform.FindChild("Anim/Sprite/Text").gameObject.SetActive(false);
			transform.FindChild("Anim/frame").GetComponent<SwitchSprite>().ChangeSprite("lastnodeframe");
			transform.FindChild("Anim/topframe").gameObject.SetActive(false);
        }
        else
        {
			if(UserProgress.IsGateLevel(id))
			{
				nodeSprite = "cubecompass";
			}else if(id< LevelDataManager.ComingSoonNodeId) 
			{
				// Only ids below the coming-soon id are looked up, and the cast assumes the
				// returned data is TALRORALevelData.
				TALRORALevelData lvData = (TALRORALevelData)LevelDataManager.GetLevelDataById(id);
				if(lvData.objective ==TALRORALevelData.OBJECTIVE.ReachScore)
                {
					nodeSprite = "lightpink";
				}
				else if(lvData.objective ==TALRORALevelData.OBJECTIVE.DropToBottom)
                {
					nodeSprite = "yellow";
				}
				else if(lvData.objective ==TALRORALevelData.OBJECTIVE.Drop4Puzzle)
                {
					nodeSprite = "lightblue";
				}
				else if(lvData.objective ==TALRORALevelData.OBJECTIVE.DestroyCube)
                {
					nodeSprite = "green";
				}
				else if(lvData.objective ==TALRORALevelData.OBJECTIVE.DefeatBoss)
                {
					// Boss levels hide the number text, show a skull scaled to 60% and swap
					// background and frame. nodeSprite is set too, so the ChangeSprite at the end
					// of the method keeps the skull.
					nodeSprite = "skull";
					transform.FindChild("Anim/Sprite/Text").gameObject.SetActive(false);
					Transform st = transform.FindChild("Anim/Sprite");
					st.GetComponent<SwitchSprite>().ChangeSprite("skull");
					st.localScale = new Vector3(0.6f,0.6f,1f);
					
					transform.FindChild("Anim/bg").GetComponent<SwitchSprite>().ChangeSprite("skullbg");
					transform.FindChild("Anim/frame").GetComponent<SwitchSprite>().ChangeSprite("skullframe");
					
					Transform topframe = transform.FindChild("Anim/topframe");
					topframe.localPosition = new Vector3(1.5f,42,-2);
					topframe.localScale = new Vector3(0.8f,0.8f,1);
				}
			}
        }

		SwitchSprite sp = transform.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
		sp.ChangeSprite(nodeSprite);
    }

    protected override void setButtonDisable(bool isDisabled)
    {
        // The top frame shows only while the inherited _disabled flag is false. The coming-soon
        // node is skipped, so its frame stays hidden as updateNodeSprite left it.
        if(NodeId != LevelDataManager.ComingSoonNodeId)
        	transform.FindChild("Anim/topframe").gameObject.SetActive(!_disabled);
		
		SwitchSprite sp = transform.FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
		Transform t = transform.FindChild("Anim/Sprite/Text");
		if(isDisabled)
        {
            if (NodeId < UserProgress.GATE_ID_BASE)//is puzzle level
            {
                //unplayed disabled
                if (NodeId > LevelDataManager.ComingSoonNodeId)
                {
                    sp.ChangeSprite("grey");
                    if (t)
                        t.gameObject.SetActive(false);
                }
                else if (NodeId < LevelDataManager.ComingSoonNodeId && ((TALRORALevelData)LevelDataManager.GetLevelDataById(NodeId)).objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
                {
                    // Boss levels below the coming-soon id get a disabled skull and lose their
                    // text.
                    sp.ChangeSprite("skulldisable");
                    if (t)
                        t.gameObject.SetActive(false);
                }
                else//played but disabled
                {
                    // The coming-soon id itself also lands here, since it is neither above nor
                    // below itself; its text stays visible but turns grey.
                    sp.ChangeSprite("grey");
                    if (t)
                        t.GetComponent<TextMesh>().color = Color.grey;
                }
            }
            else
            {
                // Ids at or above GATE_ID_BASE show the compass sprite while disabled.
                sp.ChangeSprite("cubecompass");
            }
		}
        else
        {
			sp.ChangeSprite(nodeSprite);
			
			if(t)
			{
				// Enabling restores the text colour after any grey set while disabled.
				t.GetComponent<TextMesh>().color =new Color(0.2627451f,0.11764706f,0.22352941f);
			}
		}
    }
	
	public void PlayNodeRevealAnimation(Transform ps)
	{
		// Same boss test as IsBossLevelNode. The bounds are checked first, so the level-data
		// lookup and cast run only for ids below both limits.
		if (NodeId < UserProgress.GATE_ID_BASE && NodeId < LevelDataManager.ComingSoonNodeId && ((TALRORALevelData)LevelDataManager.GetLevelDataById(NodeId)).objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
        {
            transform.FindChild("Anim").GetComponent<Animator>().Play("BossNodeReveal");
        }
        else
        {
            transform.FindChild("Anim").GetComponent<Animator>().Play("LevelReveal");

            // The particle prefab is spawned 50 units less on z than the node and placed under the
            // node's parent rather than the node. Its local scale is then reset to one after
            // reparenting.
            Transform part = Instantiate(ps, new Vector3(transform.position.x, transform.position.y, transform.position.z - 50), ps.transform.rotation) as Transform;
            part.parent = transform.parent;
            part.localScale = Vector3.one;
        }
	}

    public bool IsBossLevelNode()
    {
        if (NodeId >= UserProgress.GATE_ID_BASE || NodeId >= LevelDataManager.ComingSoonNodeId)
        {
            return false;
        }
        return ((TALRORALevelData)LevelDataManager.GetLevelDataById(NodeId)).objective == TALRORALevelData.OBJECTIVE.DefeatBoss;
    }


}
