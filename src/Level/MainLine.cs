/*
 * The moving player line advances along its local forward axis at the configured speed. It draws a
 * trail by stretching one tail segment between the point where the current straight run began and
 * its present position. A new segment starts on every turn and landing, and leaving contact while
 * airborne stops the old segment from stretching. Hitting an Obstacle-tagged object kills the line
 * unless noClip is set.
 */
using UnityEngine;

namespace Level
{
    public class MainLine : MonoBehaviour
    {
        public GameControl gameControl;
        public GameObject body;
        GameObject Tails;
        [HideInInspector] public GameObject lineBody;
        [HideInInspector] public Vector3 StartPos;

        void Start()
        {
            gameControl.events.OnTurn.AddListener(CreateTail);
            gameControl.events.StopToFly.AddListener(CreateTail);
        }

        public void Move()
        {
            if (!gameControl.IsFlying && lineBody != null)
            {
                MoveTail();
            }
            transform.Translate(new Vector3(0, 0, gameControl.mainLine.speed) * Time.deltaTime, Space.Self);
        }

        void CreateTail()
        {
            if (Tails == null)
            {
                Tails = new GameObject("Tails");
            }

            // Each new segment is measured from where the line is at this moment.
            StartPos = gameObject.transform.position;
            lineBody = Instantiate(body, transform.position, transform.rotation, Tails.transform);
        }
        
        void MoveTail()
        {
            if (lineBody != null)
            {
                // Z scale is the run length plus 1, centred between the start and the current
                // position. For example, a start of (0,0,0) and a line at (0,0,4) give a Z scale
                // of 5 at (0,0,2).
                lineBody.gameObject.transform.localScale = new Vector3(lineBody.gameObject.transform.localScale.x, lineBody.gameObject.transform.localScale.y, Vector3.Distance(StartPos, gameObject.transform.position) + 1);
                lineBody.gameObject.transform.position = (StartPos + transform.position) / 2;
            }
        }

        private void OnCollisionExit(Collision collision)
        {
            if (gameControl.IsFlying)
            {
                // Dropping the reference freezes the current segment in place until a landing
                // creates the next one.
                lineBody = null;
                gameControl.events.StartToFly.Invoke();
                gameControl.LastStateIsFlying = true;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.CompareTag("Obstacle") && !gameControl.mainLine.noClip)
            {
                gameControl.Die(DieReason.Obstacle);
            }
            else if (gameControl.LastStateIsFlying)
            {
                gameControl.LastStateIsFlying = false;
                // Resets the run start at the landing point before StopToFly listeners create the
                // new segment.
                StartPos = gameObject.transform.position;
                gameControl.events.StopToFly.Invoke();
            }
        }

        
    }
}
