/*
 * Makes this transform follow a target at the offset measured in Start and turn to match the
 * target's rotation, in LateUpdate so it uses the target's pose after this frame's movement.
 */
using UnityEngine;

public class CameraPivot : MonoBehaviour
{
    public Transform Target;        
    private Vector3 offset;
    public float FollowSpeed;
    public float RotationSpeed;
    public bool SmoothMovement;

    void Start()
    {
        offset = transform.position - Target.position;
    }

    private void LateUpdate()
    {
        switch (SmoothMovement)
        {
            case true:
                transform.position = Vector3.Lerp(transform.position, Target.position + offset, FollowSpeed * Time.deltaTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, Target.rotation, RotationSpeed * Time.deltaTime);

                break;

            case false:
                // Non-smooth mode steps at most FollowSpeed units and RotationSpeed degrees per
                // frame, not scaled by frame time.
                transform.position = Vector3.MoveTowards(transform.position, Target.position + offset, FollowSpeed);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Target.rotation, RotationSpeed);

                break;
        }
    }
}
