/*
 * Moves a character controller forward at MoveSpeed under gravity and lays a trail of stretched
 * segments behind it. Each frame, the locomotion step reads input and applies velocity, then the
 * collision step kills the line on any side hit. A turn, from a press or an outside
 * InstructionCompressor call, advances the rotation multiplier, snaps the yaw and starts a new
 * segment through ArrayFix. The newest segment grows while AlignTrail is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineController : MonoBehaviour
{
    public CharacterController controller;
    public Vector3 MoveDirection = Vector3.zero;
    public float MoveSpeed;
    public float RevertMoveSpeed;

    public float Gravity;
    public float JumpHeight;

    public float RotationY;
    public int RotationPerPress;    //Angles per input
    public int Multiplier;          //Multiplication for rotation per press
    public int MaximumMultiplier;
    public int MinimumMultiplier;

    public bool Jump;
    public bool UsingMazeMechanics;
    public bool UTurnLeft;
    public bool CanDetectInput;

    public GameObject DeathEffect;
    public bool IsAlive;

    public Transform LineEmitter;
    public Transform LineStretch;
    public GameObject[] LineContainer;
    public int LineListID;
    public bool Crashed;
    public bool Finished;

    public bool AlignTrail;

    void Start()
    {
        RevertMoveSpeed = MoveSpeed;    
    }


    // Update is called once per frame
    void Update()
    {
        LocomotiveHandler();
        CollisionHandler();
    }

    private void LocomotiveHandler()        //Inputs, jumping and gravity
    {
        // Forward speed and input are refreshed only after the last Move touched something; in the
        // air the previous velocity carries on and presses are ignored. Resetting MoveDirection
        // here also zeroes the vertical speed, so gravity builds up only while airborne.
        if (controller.collisionFlags != 0)
        {
            LineContainer = GameObject.FindGameObjectsWithTag("Line");
            MoveDirection = transform.forward * MoveSpeed;      //this locks the character in the forward direction

            if (IsAlive)
            {
                if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W) || Input.GetMouseButtonDown(0))
                {
                    if (Finished == false && CanDetectInput)
                    {
                        InstructionCompressor();
                    }

                    
                    
                }

                // Growth applies only when LineListID points at the last tagged line found, and
                // adds the distance travelled this frame.
                if(LineListID == LineContainer.Length - 1 && AlignTrail)
                {
                    LineContainer[LineListID].transform.localScale += new Vector3(0f, 0f, (MoveSpeed * Time.deltaTime));
                }
            }

            

        }
        if (Jump)
        {
            MoveDirection.y = JumpHeight;
            Jump = false;
        }
        //apply gravity
        MoveDirection.y -= Gravity * Time.deltaTime;
        //change the player position
        controller.Move(MoveDirection * Time.deltaTime);
    }

    public void InputHandler()
    {
        switch (UsingMazeMechanics)
        {
            case false:     //Proper controller
                Multiplier++;      
                // Cycles from Min to Max-1: with Min 0 and Max 2, presses starting from 0 give 1,
                // 0, 1, so the line alternates between two headings.
                if (Multiplier >= MaximumMultiplier)
                    Multiplier = MinimumMultiplier;

                break;

            case true:
                switch (UTurnLeft)
                {
                    case true:   //Left: Right to Left = 90, 180, 270(-90), 360(0), 90, 180....
                        Multiplier++;
                        // Maze mode wraps after four steps: with 90 degrees per press, left turns
                        // give 90, 180, 270, 0 and right turns give -90, -180, -270, 0.
                        if(Multiplier == 4){
                            Multiplier = 0;
                        }
                        break;

                    case false:
                        Multiplier--;
                        if(Multiplier == -4)
                        {
                            Multiplier = 0;
                        }
                        break;
                }
                                        
                break;

        }
        
    }
    
    private void CollisionHandler()
    {
        if ((controller.collisionFlags & CollisionFlags.Sides) != 0)
        {
            IsAlive = false;
            DeathEffect.SetActive(true);
            Crashed = true;
        }
        else
        {
            // Crashed reflects only the latest frame's side contact.
            Crashed = false;
        }
    }

    public IEnumerator ArrayFix()       //Array Fix Function
    {
        Transform newStretch = Instantiate(LineStretch, LineEmitter.position, (transform.rotation));
        
        CanDetectInput = false;

        // The wait lasts at least one frame, so input stays blocked until then and the segment is
        // moved to the emitter's new position.
        yield return new WaitForSeconds(0.00001f);

        LineListID += 1;

        newStretch.position = LineEmitter.transform.position;

        CanDetectInput = true;
    }

    public void InstructionCompressor()
    {
        InputHandler();
        // For example, 90 degrees per press with Multiplier 3 snaps the yaw to 270.
        RotationY = RotationPerPress * Multiplier;
        transform.rotation = Quaternion.Euler(0, RotationY, 0);

        StartCoroutine(ArrayFix());
    }


}
