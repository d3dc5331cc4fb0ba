/*
 * Runs a line-runner level: it holds the tunable settings and UnityEvents, reads taps, starts the
 * run, flips the line between two headings, and handles death, win and diamond pickup. Its state
 * is gated by flags: IsStart changes only while alive, and IsMoving changes only once started, so
 * StartGame must set IsStart before IsMoving. Each frame, Update reads input and, while moving,
 * asks MainLine to advance and raises Moving. MainLine and the trigger scripts call back into
 * Turn, Die, Win and PickDiamond, and listeners react through the events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Level
{
    public class GameControl : MonoBehaviour
    {
        Rigidbody _rigid;

        /// <summary>
        /// Fetched from the line's object on first use and cached; requires mainLine.mainLine to be
        /// assigned.
        /// </summary>
        public Rigidbody rigid
        {
            get
            {
                if (_rigid == null)
                {
                    _rigid = mainLine.mainLine.gameObject.GetComponent<Rigidbody>();
                }

                return _rigid;
            }
        }

        bool alive = true;
        
        #region use
        
        bool start = false;

        public bool IsStart
        {
            get
            {
                return start;
            }
            set
            {
                // Once dead, the start flag is frozen.
                if (!alive)
                {
                    return;
                }
                start = value;
            }
        }

        public bool IsAlive
        {
            get
            {
                return alive;
            }
            set
            {
                alive = value;
            }
        }

        public bool IsMoving
        {
            get
            {
                return moving;
            }
            set
            {
                // Rejected before the run starts; the gate checks only start, so Die can still set
                // movement after death.
                if (!start)
                {
                    return;
                }
                moving = value;
            }
        }
        
        public Vector3 NowWay
        {
            get
            {
                return nowWay;
            }
            set
            {
                // Values other than the two configured headings are ignored; StartGame and Turn
                // write nowWay directly and skip this check.
                if (value == mainLine.way1 || value == mainLine.way2)
                {
                    nowWay = value;
                }
            }
        }

        /// <summary>
        /// Treats the line as airborne whenever its vertical velocity is not exactly zero; each
        /// read also records the line's position in lastPos.
        /// </summary>
        public bool IsFlying
        {
            get
            {
                if (rigid.velocity.y == 0)
                {
                    flying = false;
                }
                else
                {
                    flying = true;
                }
                lastPos = mainLine.mainLine.gameObject.transform.position;
                
                return flying;
            }
        }
        
        #endregion

        #region private
        
        bool moving = false;
        bool flying = true;
        /// <summary>
        /// Set by MainLine when contact ends while airborne and cleared on the next contact, so
        /// StopToFly fires once per landing. It starts true, so the first ground contact also
        /// raises StopToFly and creates the first tail segment.
        /// </summary>
        [HideInInspector] public bool LastStateIsFlying = true;
        Vector3 nowWay;
        Vector3 lastPos;
        
        /// <summary>
        /// Cleared by Ending so taps no longer turn the line.
        /// </summary>
        [HideInInspector] public bool canTouch = true;

        /// <summary>
        /// Every picked diamond is appended; repeats are prevented only by Diamond's own picked
        /// flag.
        /// </summary>
        List<Diamond> diamonds = new List<Diamond>();
        #endregion

        #region Settings
        
        public MainLineSettings mainLine;
        [Serializable]
        public class MainLineSettings
        {
            public MainLine mainLine;
            public bool noClip;
            public EffectSettings jumpEffect;
            public float speed = 2;
            /// <summary>
            /// Euler angles the line alternates between on each turn; with the defaults, a turn
            /// swaps the Y rotation between 0 and 90 degrees.
            /// </summary>
            public Vector3 way1 = new Vector3(0, 0, 0);
            public Vector3 way2 = new Vector3(0, 90, 0);
        }

        public CameraSettings camera;
        [Serializable]
        public class CameraSettings
        {
            public Camera camera;
            public CameraFollowType cameraType;
            public bool cameraFollowing;
        }

        public enum CameraFollowType
        {
            Follow,
            Animation,
            All
        }

        public Sounds sounds;
        [Serializable]
        public class Sounds
        {
            public AudioSource audio;
            public AudioClip dieOfObstacle;
            public AudioClip dieOfWater;
        }

        public DieEffects dieEffects;
        [Serializable]
        public class EffectSettings
        {
            public GameObject effect;
            /// <summary>
            /// Seconds before a spawned copy of the effect is destroyed.
            /// </summary>
            public float lifeTime = 30;
        }
        
        [Serializable]
        public class DieEffects
        {
            public EffectSettings[] dieOfObstacle;
            public EffectSettings[] dieOfWater;
        }

        public DiamondSettings diamondSettings;
        [Serializable]
        public class DiamondSettings
        {
            public EffectSettings[] diamondEffect;
            public AudioClip pickDiamondSound;
            public float speed = 1;
        }

        public Events events;
        [Serializable]
        public class Events
        {
            public UnityEvent StartGame;
            public UnityEvent Moving;
            public UnityEvent OnTurn;
            public UnityEvent StartToFly;
            public UnityEvent StopToFly;
            public UnityEvent PickDiamond;
            public UnityEvent PickCrown;
            public UnityEvent ReSpawn;
            public UnityEvent Die;
        }
        #endregion
        
        #region Events
        
        public void Start()
        {
            // MainLine raises StopToFly on landing, so every landing spawns the jump effect.
            events.StopToFly.AddListener(StopFlying);
        }
        
        /// <summary>
        /// Die is raised before any state changes, so its listeners still see IsAlive as true.
        /// </summary>
        public void Die(DieReason dieReason)
        {
            events.Die.Invoke();
            IsAlive = false;
            sounds.audio.Pause();
            // Air and Water leave the line moving after death, while Obstacle stops it.
            switch (dieReason)
            {
                case DieReason.Air:
                    IsMoving = true;
                    break;
                case DieReason.Obstacle:
                    IsMoving = false;
                    if (sounds.dieOfObstacle != null)
                    {
                        AudioSource.PlayClipAtPoint(sounds.dieOfObstacle, camera.camera.gameObject.transform.position);
                    }
                    if (dieEffects.dieOfObstacle.Length > 0)
                    {
                        // The integer Random.Range excludes its maximum, so with 3 effects the
                        // index is 0, 1 or 2.
                        int effectIndex = UnityEngine.Random.Range(0, dieEffects.dieOfObstacle.Length);
                        // Spawned unparented at the line's position and rotation, then destroyed
                        // after that entry's lifeTime.
                        Destroy(Instantiate(dieEffects.dieOfObstacle[effectIndex].effect,
                            mainLine.mainLine.gameObject.transform.position, 
                            mainLine.mainLine.gameObject.transform.rotation, null), dieEffects.dieOfObstacle[effectIndex].lifeTime);
                    }
                    break;
                case DieReason.Water:
                    IsMoving = true;
                    if (sounds.dieOfWater != null)
                    {
                        AudioSource.PlayClipAtPoint(sounds.dieOfWater, camera.camera.gameObject.transform.position);
                    }
                    if (dieEffects.dieOfWater.Length > 0)
                    {
                        int effectIndex = UnityEngine.Random.Range(0, dieEffects.dieOfWater.Length);
                        Destroy(Instantiate(dieEffects.dieOfWater[effectIndex].effect,
                            mainLine.mainLine.gameObject.transform.position, 
                            mainLine.mainLine.gameObject.transform.rotation, null), dieEffects.dieOfWater[effectIndex].lifeTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only stops movement; the alive state and input flags are left as they are.
        /// </summary>
        public void Win()
        {
            IsMoving = false;
            
        }
        #endregion

        private void Update()
        {
            if (IsAlive && canTouch)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    if (IsStart)
                    {
                        // Taps are ignored while airborne, so the line can only turn while on the
                        // ground.
                        if (!IsFlying && canTouch)
                        {
                            Turn();
                        }
                    }
                    else
                    {
                        StartGame();
                    }
                }
            }
            
            // This check does not depend on IsAlive, so a death that leaves IsMoving true keeps
            // the line travelling.
            if (IsMoving)
            {
                mainLine.mainLine.Move();
                events.Moving.Invoke();
            }
        }

        /// <summary>
        /// Faces the line along way1, then sets IsStart before IsMoving, because IsMoving's setter
        /// refuses changes until the run has started.
        /// </summary>
        void StartGame()
        {
            nowWay = mainLine.way1;
            mainLine.mainLine.gameObject.transform.localEulerAngles = nowWay;
            IsStart = true;
            IsMoving = true;
            sounds.audio.Play();
            events.StartGame.Invoke();
        }

        /// <summary>
        /// Switches from way1 to way2, and from any other value back to way1. OnTurn listeners such
        /// as MainLine start a new tail segment.
        /// </summary>
        public void Turn()
        {
            if (nowWay == mainLine.way1)
            {
                nowWay = mainLine.way2;
            }
            else
            {
                nowWay = mainLine.way1;
            }
            
            mainLine.mainLine.gameObject.transform.localEulerAngles = nowWay;
            
            events.OnTurn.Invoke();
        }

        /// <summary>
        /// Hides the diamond rather than destroying it, so its Diamond component keeps running and
        /// its picked flag blocks repeats.
        /// </summary>
        public void PickDiamond(Diamond diamond)
        {
            diamonds.Add(diamond);
            events.PickDiamond.Invoke();
            diamond.gameObject.GetComponent<MeshRenderer>().enabled = false;
            for (int i = 0; i < diamondSettings.diamondEffect.Length; i++)
            {
                // Each configured effect spawns at the diamond using the prefab's own rotation and
                // is removed after its lifeTime.
                Destroy(Instantiate(diamondSettings.diamondEffect[i].effect, diamond.gameObject.transform.position,
                    diamondSettings.diamondEffect[i].effect.transform.rotation), diamondSettings.diamondEffect[i].lifeTime);
            }

            if (diamondSettings.pickDiamondSound != null)
            {
                AudioSource.PlayClipAtPoint(diamondSettings.pickDiamondSound, camera.camera.gameObject.transform.position);
            }
        }

        public void StopFlying()
        {
            // Spawns the jump effect at the line's position on each landing and removes it after
            // lifeTime.
            Destroy(Instantiate(mainLine.jumpEffect.effect, mainLine.mainLine.gameObject.transform.position, mainLine.mainLine.gameControl.transform.rotation), mainLine.jumpEffect.lifeTime);
        }
    }
}
