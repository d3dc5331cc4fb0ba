/*
 * Plays back a text transcript as beat actions, one transcript line per beat. While the background
 * audio plays, a timer fires every 60/BPM seconds. Each time, it runs the current line (spawn a
 * marker, turn the line controller, or change tempo) and then moves to the next line.
 */
using UnityEngine;

public class BeatAutomater : MonoBehaviour
{

    public TextAsset Transcript;
    public LineController controller;
    public AudioSource BackgroundPlayer;
    public float BPM;
    public float Half;
    public float Quarter;
    public float FullBeat;
    public float Interval;
    public float Timer;
    private bool BeatMade;

    public string[] ActionList;
    public int ActionElementID;

    // Start is called before the first frame update
    void Start()
    {
        Recalculate();
        // Splits on both Windows and Unix line breaks and keeps empty entries, so a blank line
        // simply spends one beat.
        ActionList = Transcript.ToString().Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
    }

    // Update is called once per frame
    void Update()
    {
        if (BackgroundPlayer.isPlaying)
        {
            BeatMade = false;
            Interval = 60 / BPM;
            Timer += Time.deltaTime;
            if(Timer >= Interval)
            {
                // Subtracting instead of zeroing keeps the overshoot, so beats stay on the grid:
                // at 120 BPM the interval is 0.5 s, and a 0.52 s total leaves 0.02 s toward the
                // next beat.
                Timer -= Interval;

                switch (ActionList[ActionElementID])
                {
                    case "Marker":
                        var tempMarker = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        tempMarker.GetComponent<BoxCollider>().enabled = false;
                        tempMarker.transform.localScale = new Vector3(3, 2, 1);    //depth is 1 (Z)
                        tempMarker.transform.rotation = controller.transform.rotation;
                        tempMarker.transform.position = controller.transform.position;

                        break;

                    case "Turn":
                        controller.InstructionCompressor();
                        break;

                    case "1/4":
                        // Presets come from the last base BPM: with a base of 120, "1/4" gives 480
                        // BPM, an interval of 0.125 s.
                        BPM = Quarter;
                        break;

                    case "1/2":
                        BPM = Half;
                        break;

                    case "4/4":
                        BPM = FullBeat;
                        break;
                }

                float TempConv;
                // A numeric line becomes the new base BPM and rebuilds the presets; preset names
                // like "1/4" do not parse as numbers.
                if (float.TryParse(ActionList[ActionElementID], out TempConv)){
                    
                    BPM = TempConv;
                    Recalculate();
                }

                ActionElementID++;

                BeatMade = true;
            }

        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            Debug.Log("Action Takes Place at Beat #: " + ActionElementID);
        }
    }

    private void Recalculate()
    {
        Quarter = BPM * 4;
        Half = BPM * 2;
        FullBeat = BPM;
    }
}
