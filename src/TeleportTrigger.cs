/*
 * On trigger entry, moves the entering object either to NewPos (Set) or by NewPos as an offset
 * (Add). With OnlyLine set, only Player-tagged colliders are moved; otherwise any entering
 * collider is.
 */
using UnityEngine;

namespace Trigger
{
    public class Teleport : MonoBehaviour
    {
        public enum TeleportType
        {
            Set, Add
        }

        public TeleportType teleportTyle;
        public Vector3 NewPos;
        public bool OnlyLine;

        public void OnTriggerEnter(Collider other)
        {
            if (teleportTyle == TeleportType.Set)
            {
                if (OnlyLine)
                {
                    if (other.CompareTag("Player"))
                    {
                        other.gameObject.transform.position = NewPos;
                    }
                    
                }
                else
                {
                    other.gameObject.transform.position = NewPos;
                }
            }
            else
            {
                if (OnlyLine)
                {
                    if (other.CompareTag("Player"))
                    {
                        // For example, an object at (1,0,2) with a NewPos of (0,0,5) ends up at
                        // (1,0,7).
                        other.gameObject.transform.position = other.gameObject.transform.position + NewPos;
                    }
                    
                }
                else
                {
                    other.gameObject.transform.position = other.gameObject.transform.position + NewPos;
                }
                
            }
        }
    }
}
