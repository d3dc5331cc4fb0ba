/*
 * A spinning collectible that reports itself to the shared GameControl the first time a
 * Player-tagged collider enters its trigger.
 */
using UnityEngine;

namespace Level
{
    public class Diamond : MonoBehaviour
    {
        public GameControl gameControl;
        [HideInInspector]
        public bool picked;
        void Start()
        {
            // Falls back to a scene search when no controller was assigned in the inspector.
            if (gameControl == null)
            {
                gameControl = FindObjectOfType<GameControl>();
            }
        }

        // Update is called once per frame
        void Update()
        {
            gameObject.transform.Rotate(Vector3.forward * gameControl.diamondSettings.speed, Space.Self);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player") && !picked)
            {
                gameControl.PickDiamond(this);
                // PickDiamond only hides the renderer, so this flag keeps later trigger entries
                // from picking the same diamond again.
                picked = true;
            }
        }
    }
}
