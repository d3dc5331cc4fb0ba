/*
 * Drives a runner that starts on a space press or left click. Each grounded frame it leaves a
 * trigger cube behind it, and a tap while grounded swaps its heading between two directions.
 * Hitting an obstacle or water, or entering an outofbound trigger, ends the run, and obstacle
 * deaths scatter cube debris. Triggers also count gems and three crown kinds, stop turning at
 * Finish, and at end play one of three sounds chosen by how many crown kinds were taken. Update
 * acts on the flags that the collision and trigger callbacks set.
 */
using UnityEngine;
using DG.Tweening;

public class Control : MonoBehaviour
{
    /// <summary>
    /// Start replaces this with 15.1, so the value set here or in the scene is overwritten. It is
    /// in units per second along the actor's local x axis.
    /// </summary>
    public float speed = 0.1f;
    public GameObject Actor;
    private Vector3 pos;
    public bool onGround = true;
    /// <summary>
    /// This is the length of the downward ray in isGrounded. The actor counts as grounded only when
    /// a collider lies within this distance below its position.
    /// </summary>
    public float distFromGround = 0.6f;
    public bool isAlive = true;
    public bool LoseSound = true;
    public Material mat;

    /// <summary>
    /// The parity of this count picks the heading on the next tap: even gives yaw 0 and odd gives
    /// yaw -90.
    /// </summary>
    public int loopCount = 0;
    public bool spawnLandingDust = false;
    public bool Started = false;
    public bool Lose = false;
    public bool Finished = false;
    public bool End = false;

    /// <summary>
    /// This is the rate, per second, at which music volume drops after death.
    /// </summary>
    private float t = 0.18f;
    public AudioClip MusicClip;
    public AudioSource MusicSource;
    public Animator cam;

    public AudioClip DeathClip;
    public AudioSource DeathSource;

    public AudioClip WaterClip;
    public AudioSource WaterSource;

    public AudioClip Crown1Clip;
    public AudioSource Crown1Source;

    public AudioClip Crown2Clip;
    public AudioSource Crown2Source;

    public AudioClip Crown3Clip;
    public AudioSource Crown3Source;

    private bool CrownSound = true;

    public GameObject landingDustPrefab;
    public GameObject gemShatteredPrefab;
    public GameObject gemFloatingOrbPrefab;

    public int CurrentPercentage;

    public int GemCollected = 0;
    public int CrownCollected = 0;
    public int TotalCrown = 0;
    /// <summary>
    /// Each of these three is 0 or 1 and is set by its crown trigger. Their sum, not
    /// CrownCollected, chooses the final sound.
    /// </summary>
    public int CurrentCrown = 0;
    public int CurrentCrown2 = 0;
    public int CurrentCrown3 = 0;

    // Start is called before the first frame update
    void Start()
    {
        speed = 15.1f;
        cam.enabled = false;
        MusicSource.clip = MusicClip;
        DeathSource.clip = DeathClip;
        WaterSource.clip = WaterClip;
        Crown1Source.clip = Crown1Clip;
        Crown2Source.clip = Crown2Clip;
        Crown3Source.clip = Crown3Clip;
        CrownCollected = 0;
        GemCollected = 0;
        CurrentCrown = 0;
        CurrentCrown2 = 0;
        CurrentCrown3 = 0;
    }

    // Update is called once per frame
    void Update()
    {


        // The starting press is not used up here. The grounded branch below sees the same press in
        // the same frame, so it also counts as a turn.
        if (Input.GetKeyDown(KeyCode.Space) && Started == false)
        {
           
            Started = true;
            this.MusicSource.Play();
        }

        if (Input.GetMouseButtonDown(0) && Started == false)
        {

            Started = true;
            this.MusicSource.Play();
        }

        if (isAlive && Started)
        {
            // The cam animator stays off until the run starts, and every kind of death switches it
            // off. While the actor is alive it is enabled again each frame.
            cam.enabled = true;
            onGround = isGrounded();

            // This is the position before this frame's move. The tile is placed here, so the trail
            // lags one step behind the actor.
            pos = Actor.transform.position;

            // Translate works in local space by default, so the move follows the actor's yaw: at 0
            // it goes along world +x, at -90 along world +z. At 15.1 units per second and 60
            // frames per second, that is about 0.25 units per frame.
            Actor.transform.Translate(Vector3.right * speed * Time.deltaTime);

            if (onGround)
            {
                //Create tile
                GameObject spawn_tile;
                // Tiles are triggers, so the actor passes through them. They keep the default tag,
                // so no tag check in OnTriggerEnter matches them.
                spawn_tile = GameObject.CreatePrimitive(PrimitiveType.Cube);
                spawn_tile.transform.position = pos;
                spawn_tile.GetComponent<MeshRenderer>().material = mat;

                spawn_tile.GetComponent<BoxCollider>().isTrigger = true;
               

                // A space press or a left click turns the actor at most once per frame, and only
                // while grounded and before the Finish trigger.
                if (Input.GetKeyDown(KeyCode.Space) && Finished == false || Input.GetMouseButtonDown(0) && Finished == false)
                {

                    

                    // Worked example, if the actor is grounded on the starting frame. The starting
                    // tap finds loopCount 0, sets yaw 0 and makes the count 1. The next tap sets
                    // -90 and makes it 2, and the one after sets 0 again.
                    if (loopCount % 2 != 0)
                    {
                        this.Actor.transform.eulerAngles = new Vector3(0f, -90f, 0f);
                        loopCount++;
                    }
                    else
                    {
                        this.Actor.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                        loopCount++;
                    }
                }


            }

            // Airborne frames arm the flag. The first grounded frame after them spawns one dust
            // puff and disarms it. The dust appears at this component's own transform, not at
            // Actor.
            if (onGround == false)
            {
                spawnLandingDust = true;
            }
            else if (spawnLandingDust)
            {
                Instantiate(landingDustPrefab, transform.position, transform.rotation);
                spawnLandingDust = false;
            }

        }


        if (isAlive == false)
        {
            // This runs every frame after death, started or not. Falling from volume 1 at 0.18 per
            // second, the music reaches 0 after about 5.6 seconds.
            MusicSource.volume -= t * Time.deltaTime;
        }


    }

    public bool isGrounded()
    {
        return Physics.Raycast(Actor.transform.position, Vector3.down, distFromGround);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // This check is not guarded by isAlive, so each later obstacle contact spawns three more
        // shards.
        if (collision.gameObject.tag == "obstacle")
        {
            isAlive = false;
            Lose = true;
            cam.enabled = false;
            int shards = 3;
            for (int i = 0; i < shards; i++)
            {

                GameObject shard = GameObject.CreatePrimitive(PrimitiveType.Cube);

                Rigidbody body = shard.AddComponent<Rigidbody>();

                Renderer shardRenderer = shard.GetComponent<Renderer>();
                shard.layer = 10; //player crash debris (for camera)

                shard.transform.position = transform.position;
                shard.transform.rotation = transform.rotation;
                shard.transform.localScale = transform.localScale;
                shardRenderer.material = mat;
                // The same random value is used for x and z, so each shard's sideways push lies on
                // the line where x equals z. Every shard also gets an upward impulse of 3.
                float explodeForce = Random.Range(-1.2f, 1.2f);
                body.AddForce(new Vector3(explodeForce, 3f, explodeForce), ForceMode.Impulse);
            }

        }

        // This runs after the obstacle block, so the death sound plays on the fatal collision
        // itself, and LoseSound limits it to once. Water and outofbound deaths leave Lose false
        // and play no death sound.
        if (Lose == true && LoseSound == true)
        {
            this.DeathSource.Play();
            LoseSound = false;
        }

        if (collision.gameObject.tag == "water")
        {
            isAlive = false;
            this.WaterSource.Play();
            cam.enabled = false;
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        
        if (other.gameObject.CompareTag("gem"))
        {
            other.gameObject.SetActive(false);
           

            //On Gem Collected:
            //Remove Gem, play particles
            var gemTransform = other.gameObject.transform;
            int shardsToSpawn = 6;
            for(int i = 0; i < shardsToSpawn; i++)
            {
                //Instantiate Gem shards , inherit position, rotation and colour of collected gem
                var shardInstance = Instantiate(gemShatteredPrefab, gemTransform.position, Quaternion.Euler((gemTransform.rotation.eulerAngles) * UnityEngine.Random.Range(0, 360)));
                shardInstance.GetComponent<Renderer>().material = other.gameObject.GetComponent<Renderer>().material;
                Rigidbody body = shardInstance.GetComponent<Rigidbody>();

                float dispersalStrength = UnityEngine.Random.Range(-2f, 2f);  //Gem shattering strength
                body.AddForce(new Vector3(dispersalStrength, 2.0f, dispersalStrength), ForceMode.Impulse);
            }

            //Spawn particle orb with particles
            Instantiate(gemFloatingOrbPrefab, gemTransform.position, gemTransform.rotation);

            GemCollected = GemCollected + 1;

        }

        // Each crown object is deactivated on entry, so it counts once. CrownCollected counts
        // every crown object, while each CurrentCrown flag stays 1 however many objects share its
        // tag.
        if (other.gameObject.CompareTag("crown1"))
        {
            other.gameObject.SetActive(false);

            CrownCollected = CrownCollected + 1;
            CurrentCrown = 1;
        }

        if (other.gameObject.CompareTag("crown2"))
        {
            other.gameObject.SetActive(false);

            CrownCollected = CrownCollected + 1;
            CurrentCrown2 = 1;
        }

        if (other.gameObject.CompareTag("lastcrown"))
        {
            other.gameObject.SetActive(false);

            CrownCollected = CrownCollected + 1;
            CurrentCrown3 = 1;
        }



        // Finished only stops turning; the actor keeps moving and can still die.
        if (other.gameObject.CompareTag("Finish"))
        {
            Finished = true;
        }
       
        if(other.gameObject.CompareTag("outofbound")){
            isAlive = false;
            cam.enabled = false;
        }
        if (other.gameObject.CompareTag("end"))
        {
            // This counts crown kinds, from 0 to 3. For example, taking crown1 and lastcrown gives
            // 2, so FinalCrown plays Crown2Source.
            TotalCrown = CurrentCrown + CurrentCrown2 + CurrentCrown3;
            End = true;
            FinalCrown();
        }

        
    }

    public void FinalCrown()
    {
        // CrownSound lets only the first call that finds a total of 1, 2 or 3 play a sound. With a
        // total of 0 nothing plays and the flag stays set, so a later end trigger could still play
        // one.
        if (TotalCrown == 1 && CrownSound == true)
        {
            this.Crown1Source.Play();
            CrownSound = false;
        }

        if (TotalCrown == 2 && CrownSound == true)
        {
            this.Crown2Source.Play();
            CrownSound = false;
        }

        if (TotalCrown == 3 && CrownSound == true)
        {
            this.Crown3Source.Play();
            CrownSound = false;
        }
    }

    



}
