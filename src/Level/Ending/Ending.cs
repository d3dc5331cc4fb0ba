/*
 * When the player enters the end zone, this blocks further taps, sets both headings to one final
 * direction and forces a turn, then tweens the two end pieces apart along local Z.
 */
using DG.Tweening;
using UnityEngine;

namespace Level.Ending
{
    public class Ending : MonoBehaviour
    {
        public Transform endingLeft;
        public Transform endingRight;
        public Vector3 lineTurnToWay;
        public float OpenSize;
        public float OpenSpeed;
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                var gameControl = other.GetComponent<MainLine>().gameControl;
                gameControl.canTouch = false;
                gameControl.mainLine.way1 = lineTurnToWay;
                gameControl.mainLine.way2 = lineTurnToWay;
                // Because way1 and way2 are now equal, Turn lands on lineTurnToWay whichever
                // heading was current.
                gameControl.Turn();
                // The tween targets a local Z position over OpenSpeed seconds; an OpenSize of 50
                // sends the pieces to -0.5 and +0.5.
                endingLeft.DOLocalMoveZ(-0.01f * OpenSize, OpenSpeed);
                endingRight.DOLocalMoveZ(+0.01f * OpenSize, OpenSpeed);
            }
        }
    }
}
