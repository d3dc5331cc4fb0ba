using UnityEngine;

/// <summary>
/// The animator starts disabled and is enabled the first time a "Player"-tagged collider enters. It
/// is never disabled again here.
/// </summary>
public class TriggerEnter : MonoBehaviour
{

    public Animator anim;
    public Control player;

    // Start is called before the first frame update
    void Start()
    {
        anim.enabled = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            anim.enabled = true;
        }
    }
}
