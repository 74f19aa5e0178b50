/*
 * Animates a scene prop when something enters its 2D trigger, playing a random clip from its
 * Animation component unless one is already playing. Tree objects also spawn one to five leaf
 * sprites, each with a sound, at random spots inside their box collider. Non-tree objects act as a
 * boundary for the cube minigame: anything leaving their trigger is removed by name through
 * LoaderGameManager and counted as a miss.
 */
using UnityEngine;

public class SceneObjectConlider : MonoBehaviour
{
    public bool IsTreeObject;
    public Transform LeafPrefab;
    public Animation Animation;
    private int totalClip;

    // Use this for initialization
    void Start()
    {
        // Stops any clip that plays on load and caches the clip count used to pick random clips.
        Animation.Stop();
        totalClip = Animation.GetClipCount();
    }

    void OnTriggerEnter2D(Collider2D collisionInfo)
    {
        playRandomAnim();
    }

    void OnTriggerExit2D(Collider2D collisionInfo)
    {
        if (!IsTreeObject)
        {            
            // The cube is looked up by the collider's object name, and each exit also counts as a
            // miss for difficulty.
            LoaderGameManager.GetInstance().DestroyCubeByName(collisionInfo.name);
            LoaderGameManager.GetInstance().CheckForDecreaseDifficulty();            
        }
    }

    void OnTriggerEnter()
    {
        Debug.LogWarning("Collision detected with a trigger object");
    }

    private void playRandomAnim()
    {
        // A new contact does nothing while a clip is still playing, so leaves only spawn along
        // with a new clip.
        if (Animation.isPlaying)
        {
            return;
        }
        int r = UnityEngine.Random.Range(0, totalClip);
        Animation.Play(getClipByIndex(r).name, PlayMode.StopAll);

        //hit wind
        if (IsTreeObject)
        {
            //spawn leaf
            CreateLeafFall(1, 5);
        }
    }

    private void CreateLeafFall(int min, int max)
    {
        for (int i = 1; i <= UnityEngine.Random.Range(min, max + 1); ++i)
        {
            //play sound
            var r = UnityEngine.Random.Range(3047, 3051);
            AudioManager.inst.PlaySound(r, 0f);
            Transform item = (Transform)Instantiate(LeafPrefab);
            item.transform.SetParent(transform);

            float scale = UnityEngine.Random.Range(0.3f, 0.5f); 
            int random = UnityEngine.Random.Range(0, 2);
            // Maps 0 or 1 to -1 or 1 to mirror the leaf horizontally, with the tilt direction
            // chosen to match.
            random = random == 0 ? -1 : 1;
            item.transform.localScale = new Vector3(random * scale, scale, 1f);
            item.transform.localEulerAngles = new Vector3(0f, 0f, random == -1 ? UnityEngine.Random.Range(15, 45) : UnityEngine.Random.Range(-15, -45));

            var bound = GetComponent<BoxCollider2D>().bounds;
            // Each leaf starts at a random point inside this object's BoxCollider2D bounds.
            float randomX = UnityEngine.Random.Range(bound.min.x, bound.max.x);
            float randomY = UnityEngine.Random.Range(bound.min.y , bound.max.y);

            item.transform.position = new Vector3(randomX, randomY, UnityEngine.Random.Range(-18, -25));            
        }
    }

    private AnimationClip getClipByIndex(int index)
    {
        int i = 0;
        // Counts clips in the Animation component's enumeration order; an index past the last clip
        // returns null.
        foreach (AnimationState state in Animation)
        {
            if (i == index)
            {
                return state.clip;
            }
            i++;
        }
        return null;
    }
}
