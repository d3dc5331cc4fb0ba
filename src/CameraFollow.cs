/*
 * Each frame, eases this object toward the tracked line's position plus the fixed offset `vector`,
 * but only while the shared camera settings have following switched on.
 */
using UnityEngine;
namespace Level
{
    public class CameraFollow : MonoBehaviour
    {
        public float smoothTime = 0.5f;
        /// <summary>
        /// Carried between frames by SmoothDamp, so it must persist for the easing to stay
        /// continuous.
        /// </summary>
        private Vector3 currentVelocity = Vector3.zero;
        public GameControl gameControl;
        public Vector3 vector;

        private void Update()
        {
            if (gameControl.camera.cameraFollowing)
            {
                gameObject.transform.position = Vector3.SmoothDamp(
                    gameObject.transform.position, gameControl.mainLine.mainLine.transform.position + vector,
                    ref currentVelocity, smoothTime);
            }
        }
    }
}
