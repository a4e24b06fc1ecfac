/*
 * Each instance is a touchable control whose name suffix picks one of four slots: a track, a sound
 * event and a tint. When neither flag is set, dragging it moves its z, and that z becomes the
 * track's volume through MusicContro.EnterTheLead. With suono set, presses fire a MasterAudio
 * event, and with back set, a press loads StartMenu once.
 */
using UnityEngine;

public class VolumeContro : MonoBehaviour {
    public bool suono;
    public bool back;
    public int num;
    public float cachedVol = 1f;
    private MusicContro musicData;
    private Camera mainCamera;
    
    private string[] soundEvents;
    private Color[] color;
    private bool once;
    private SystemaScript systemaScript;
    
	
	void Awake () {
        string[] splitName = gameObject.name.Split('0');
        // The index is the text between the first and second '0' in the object's name; for
        // example, "Slider03" splits into "Slider" and "3", giving 3.
        num = int.Parse(splitName[1]);
        // Convert the 1-based name suffix to a 0-based index into soundEvents and color, so only
        // suffixes 1 to 4 are valid.
        num--;
        musicData = GameObject.Find("Main Camera").GetComponent<MusicContro>();
 
        mainCamera = GameObject.Find("Main Camera").camera;
        systemaScript = GameObject.Find("zSystem").GetComponent<SystemaScript>();

        //SOUNDS
        soundEvents = new string[4];
        soundEvents[0] = "semaphoreSoundGame";
        soundEvents[1] = "oldLadySoundGame";
        soundEvents[2] = "achievementSound";
        soundEvents[3] = "starsSoundGame";
        // Index n of color pairs with index n of soundEvents and with track n in EnterTheLead.
        color = new Color[4];
        color[0] = Color.red;
        color[1] = Color.yellow;
        color[2] = Color.green;
        color[3] = Color.blue;
        
        
      
        
	}
    void Start()
    {
        // Pushes the starting volume from the placed z before any dragging.
        if (back == false)
            OnUpdateVolumeControl();
    }
    void Update()
    {

        // Runs every frame, so a drag in this frame's input reaches the music on the next frame.
        if (suono == false && back == false)
        {
            
            OnUpdateVolumeControl();

        }
        
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            Vector3 mousePosition = Vector3.zero;
            if (Input.touchCount > 0)
                mousePosition = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 100);
            else
                mousePosition = Input.mousePosition;
            Vector3 mainScreenPosition = new Vector3(mousePosition.x, mousePosition.y, 100);
                RaycastHit hit;
                Ray ray = mainCamera.ScreenPointToRay(mainScreenPosition);
                // Only colliders on layer 4 count, and the hit must be this very object, so each
                // instance reacts only to touches on itself.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 4))
                {
                    if (hit.transform.name == gameObject.name)
                    {
                        if (back == true && once == false)
                        {
                            once = true;
                            systemaScript.sysGui.LoadScene("StartMenu");
                        }
                        else if (suono == false)
                        {
                            // A second ray against layer 8 gives the drag point; only z follows
                            // it, so the control slides along one axis.
                            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << 8))
                            {
                                transform.position = new Vector3(transform.position.x, transform.position.y, hit.point.z);

                                // At 60 fps the step is about 0.017 of the distance, a slow tint
                                // toward this slot's colour.
                                mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, color[num], Time.deltaTime);
                            }
                        }
                        else
                        {
                            // The sound fires once per press, in the frame the press begins.
                            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
                                MasterAudio.FireCustomEvent(soundEvents[num]);

                            // Time.deltaTime times 50 is about 0.83 at 60 fps, so the background
                            // flashes nearly white at once.
                            mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, Color.white, Time.deltaTime * 50);
                        }
                    }
                }
        }
        else
        {
            // With no touch or click, the background fades back toward dark grey.
            mainCamera.backgroundColor = Color.Lerp(mainCamera.backgroundColor, new Color(0.2f, 0.2f, 0.2f, 1), Time.deltaTime);
        }
    }
    void OnUpdateVolumeControl()
    {
        // Volume is z scaled by 0.2; for example, z of 5 gives 1 and z of 2.5 gives 0.5.
        float masterVol = transform.position.z * 0.2f;

        // Only changes are sent, and since cachedVol starts at 1, a control placed at z of 5 makes
        // no call at start.
        if (masterVol != cachedVol)
        {
            cachedVol = masterVol;

            musicData.EnterTheLead(num, masterVol);
        }

    }
}
