using UnityEngine;

public class GlobeSpin : InteractableItem
{
    public Transform globe;
    Collider interactCollider;
    Collider globeCollider;
    Rigidbody globeRB;

    float refVelocity;
    public float currentSpinSpeed;
    public float spinForce = 500f;
    public float spinDamp = 10f;

    // Start is called before the first frame update
    void Start()
    {
        interactCollider = GetComponent<SphereCollider>();
        globeCollider = globe.GetComponent<SphereCollider>();
        globeRB = globe.GetComponent<Rigidbody>();

        //Otherwise the globe can be rotated to fast
        globeRB.maxAngularVelocity = Mathf.Infinity;
    }

    /// <summary>
    /// isOn serves as a one-shot spin request and is cleared as soon as it adds spinForce.
    /// </summary>
    private void Update()
    {
        //Currently because the isOn doesnt need to be set but is used here
        if (isOn)
        {
            isOn = false;
            // Each interaction adds 500, so repeated spins build up toward the 7000 throw
            // threshold.
            currentSpinSpeed += spinForce;
        }

        //Check if spinspeed is above 0
        if (Mathf.Approximately(currentSpinSpeed, 0f))
        {
            return;
        }
        else
        {
            //reduce spinspeed over time
            currentSpinSpeed = Mathf.SmoothDamp(currentSpinSpeed, 0f,
            ref refVelocity, spinDamp);

            //Rotate the globe
            globe.Rotate(Vector3.up, currentSpinSpeed * Time.deltaTime);

            //if threshold reached, throw the globe
            if (currentSpinSpeed > 7000f)
            {
                //Disable interactable
                interactCollider.enabled = false;
                //Unparent the globe so it doesnt move with the player
                globe.parent = null;
                //enable collider & gravity for falling animation
                globeCollider.enabled = true;
                globeRB.isKinematic = false;

                // VelocityChange ignores mass; maxAngularVelocity was raised in Start so this spin
                // is not clamped.
                globeRB.AddTorque(globe.up * currentSpinSpeed, ForceMode.VelocityChange);
                globeRB.AddForce(transform.right * 5f);

                if (SteamworksManager.Instance)
                {
                    SteamworksManager.Instance.UnlockAchievement("GLOBETROTTER");
                }

                //Deactivate this script since were done cz the globe falls if speed is to fast
                enabled = false;
            }
        }
    }
}
