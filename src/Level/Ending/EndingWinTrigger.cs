/*
 * Ends the run in a win when a Player-tagged collider enters, reaching GameControl through that
 * object's MainLine.
 */
using UnityEngine;

namespace Level.Ending
{
    public class EndingWinTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                other.gameObject.GetComponent<MainLine>().gameControl.Win();
                
            }
        }
    }
}
