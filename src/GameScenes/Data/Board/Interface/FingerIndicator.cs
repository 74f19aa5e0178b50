using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// The finger marker under a dragged cube: shown where the finger is while a cube is held,
    /// hidden on release. It eases toward the finger rather than jumping.
    /// </summary>
    public class FingerIndicator
    {
        // Share of the way to the finger covered each frame.
        private const float FOLLOW_RATE = 0.5f;

        private Transform sceneObject;
        private Vector2 target;
        private bool isShown;

        public void SetupSceneObject(Transform sceneObject)
        {
            this.sceneObject = sceneObject;
            ResetIndicator();
        }

        public void SetPosition(Vector2 touch)
        {
            target = touch;
            if (sceneObject == null)
                return;
            if (!isShown)
            {
                isShown = true;
                sceneObject.gameObject.SetActive(true);
                sceneObject.position = new Vector3(touch.x, touch.y, sceneObject.position.z);
            }
        }

        public void ResetIndicator()
        {
            isShown = false;
            if (sceneObject != null)
                sceneObject.gameObject.SetActive(false);
        }

        public void Update()
        {
            if (!isShown || sceneObject == null)
                return;
            Vector3 position = sceneObject.position;
            position.x = Mathf.Lerp(position.x, target.x, FOLLOW_RATE);
            position.y = Mathf.Lerp(position.y, target.y, FOLLOW_RATE);
            sceneObject.position = position;
        }
    }
}
