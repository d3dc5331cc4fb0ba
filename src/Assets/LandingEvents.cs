/*
 * Tracks contact with objects tagged Ground through trigger events and a TouchedGround state:
 * "Nothing" after leaving, "Ground" on a fresh entry, "Stayed" while contact lasts. Landings play
 * particles and report to the line controller.
 */
using UnityEngine;

public class LandingEvents : MonoBehaviour
{
    public LineController lineController;
    public GameObject LandingParticles;
    public bool HasExited;
    public string TouchedGround;
    public string IntendedTouched;

    private void OnTriggerEnter(Collider other)
    {

        if (other.tag == "Ground")
        {
            if (TouchedGround == "Nothing")
            {
                TouchedGround = "Ground";
            }

            if (HasExited == true)
            {
                LandingParticles.SetActive(true);
                LandingParticles.GetComponent<ParticleSystem>().Play();
                HasExited = false;
            }

            // With IntendedTouched set to "Ground", a new trail segment starts on a fresh landing,
            // but not when another ground collider is entered while the state is "Stayed".
            if (TouchedGround == IntendedTouched)
            {
                StartCoroutine(lineController.ArrayFix());
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ground")
        {
            TouchedGround = "Stayed";
            HasExited = false;

            // Lets LineController stretch its newest segment while grounded.
            lineController.AlignTrail = true;   //Line Align Enable 
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Ground")
        {
            HasExited = true;
            TouchedGround = "Nothing";

            lineController.AlignTrail = false;  //Line Align Disable
        }
    }

}
