using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Demo that draws a beam from this object toward the point under the mouse while the left button
/// is held.
/// </summary>
public class SciFiBeamScript : MonoBehaviour
{
    [Header("Prefabs")]
    public GameObject[] beamLineRendererPrefab;
    public GameObject[] beamStartPrefab;
    public GameObject[] beamEndPrefab;

    int currentBeam;

    private GameObject beamStart;
    private GameObject beamEnd;
    private GameObject beam;
    private LineRenderer line;

    [Header("Put Sliders here (Optional)")]
    public Slider endOffSetSlider;
    public Slider scrollSpeedSlider;

    [Header("Put UI Text object here to show beam name")]
    public Text textBeamName;

    [Header("Adjustable Variables")]
    public float beamEndOffset = 1f; //How far from the raycast hit point the end effect is positioned
    public float textureScrollSpeed = 8f; //How fast the texture scrolls along the beam
    public float textureLengthScale = 3; //Length of the beam texture

    // Use this for initialization
    void Start()
    {
        // Starts at index 0, so every prefab array needs at least one entry at that index.
        if (textBeamName)textBeamName.text = beamLineRendererPrefab[currentBeam].name;
        if (endOffSetSlider) endOffSetSlider.value = beamEndOffset;
        if (scrollSpeedSlider) scrollSpeedSlider.value = textureScrollSpeed;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) 
        {
            Application.Quit(); //Exit app when pressing escape
        }

        // Each press spawns a fresh start, end and line set. Release destroys that set.
        if (Input.GetMouseButtonDown(0))
        {
            //Mouse just put down, so create new beam instances
            beamStart = Instantiate(beamStartPrefab[currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
            beamEnd = Instantiate(beamEndPrefab[currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
            beam = Instantiate(beamLineRendererPrefab[currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
            line = beam.GetComponent<LineRenderer>();
        }

        if (Input.GetMouseButtonUp(0))
        {
            Destroy(beamStart);
            Destroy(beamEnd);
            Destroy(beam);
        }

        // The mouse ray only picks the target point. The beam itself starts at this object.
        if (Input.GetMouseButton(0)) //While the Left Mouse Button is being held down
        {
            //Create a ray that points forwards from the camera at where the mouse position is
            //ScreenPointToRay takes a Vector3 that is the position on the screen (an x,y position in pixels where 0,0 is bottom left)
            //It returns a Ray which is a line with an origin and a direction. 
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            //Did the ray hit anything
            if (Physics.Raycast(ray.origin, ray.direction, out hit))
            {
                Vector3 dir = hit.point - transform.position;
                // No beam update happens in frames where the mouse ray hits nothing.
                ShootBeamInDir(transform.position, dir);
            }
        }
        
        // Change Beam
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            nextBeam();
        }

        // RightArrow and D are separate checks, so pressing both in one frame advances twice. A
        // and LeftArrow are an else-if pair and step back only once.
        if (Input.GetKeyDown(KeyCode.D))
        {
            nextBeam();
        }
        
        if (Input.GetKeyDown(KeyCode.A))
        {
            previousBeam();
        }
        else if(Input.GetKeyDown(KeyCode.LeftArrow)) 
        {
            previousBeam();
        }
    }

    //Change to next beam (for GUI, wire to next button)
    public void nextBeam()
    {
        // Wraps around. With 3 prefabs, index 2 goes to 0.
        if (currentBeam < beamLineRendererPrefab.Length - 1)
        {
            currentBeam = currentBeam + 1;
        }
        else
        {
            currentBeam = 0;
        }
        //Update UI
        if (textBeamName) textBeamName.text = beamLineRendererPrefab[currentBeam].name;
    }

    //Change to previous beam (for GUI, wire to prev button)
    public void previousBeam()
    {
        if (currentBeam > 0)
        {
            currentBeam = currentBeam - 1;
        }
        else
        {
            // Wraps from 0 to the last index, for example 2 with 3 prefabs.
            currentBeam = beamLineRendererPrefab.Length - 1;
        }
        //Update UI
        if (textBeamName) textBeamName.text = beamLineRendererPrefab[currentBeam].name;
    }

    //Update effect properties (add these to sliders in GUI)
    public void UpdateEndOffset()
    {
        // These require the matching slider to be assigned.
        beamEndOffset = endOffSetSlider.value;
    }

    public void UpdateScrollSpeed()
    {
        textureScrollSpeed = scrollSpeedSlider.value;
    }

    void ShootBeamInDir(Vector3 start, Vector3 dir)
    {
        // The line always has exactly two points: start and end.
        line.positionCount = 2;
        line.SetPosition(0, start);
        beamStart.transform.position = start;

        Vector3 end = Vector3.zero;
        RaycastHit hit;
        // On a hit, the end is pulled back along the beam by beamEndOffset, so an offset of 1
        // stops 1 unit short of the surface. On a miss it sits at the start plus dir times 100.
        // dir is not normalized, so that is 100 times the aim distance.
        if (Physics.Raycast(start, dir, out hit))
            end = hit.point - (dir.normalized * beamEndOffset);
        else
            end = transform.position + (dir * 100);

        beamEnd.transform.position = end;
        line.SetPosition(1, end);

        // The two end effects are turned to face each other.
        beamStart.transform.LookAt(beamEnd.transform.position);
        beamEnd.transform.LookAt(beamStart.transform.position);

        float distance = Vector3.Distance(start, end);
        //Set Texture Scroll
        line.sharedMaterial.mainTextureScale = new Vector2(distance / textureLengthScale, 1);
        // The offset moves by textureScrollSpeed per second, 8 by default. sharedMaterial means
        // every renderer using this material scrolls too.
        line.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * textureScrollSpeed, 0);
    }
}
