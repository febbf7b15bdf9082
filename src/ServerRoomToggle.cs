using UnityEngine;

public class ServerRoomToggle : InteractableItem
{
    [SerializeField]
    private Animator knobAnimator;

    [SerializeField]
    private Animator serverRoomDoorAnimator;

    [SerializeField]
    private Material greenOn;
    
    [SerializeField]
    private Material redOff;

    [SerializeField]
    private Renderer lightOpen;

    [SerializeField]
    private Renderer lightClosed;

	[Header("Sound Effects")]
	public AudioClip activationSound;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void RotateKnob()
    {
        knobAnimator.SetTrigger("RotateKnob");

        //Make sure this item is not interactable anymore
        this.gameObject.tag = "Untagged";

        //Unlock server room door
        Invoke("OpenServerRoomDoor", 1f);          
    }

    /// <summary>
    /// Restores the unlocked state on load, with no completion call, sound or save.
    /// </summary>
    [ObjectiveCompletionMethod("office.unlock_access_to_server_room")]
    
	private void Reload()
    {
        knobAnimator.SetTrigger("RotateKnob");

        //Make sure this item is not interactable anymore
        this.gameObject.tag = "Untagged";

        serverRoomDoorAnimator.SetTrigger("OpenDoor");

        //Turn light gree
        Material[] _materials = lightOpen.materials;
        // Index 1 assumes the light renderer has at least two materials.
        _materials[1] = greenOn;
        lightOpen.materials = _materials;

        //Turn the other light off
        _materials = lightClosed.materials;
        _materials[1] = redOff;
        lightClosed.materials = _materials;
    }

    private void OpenServerRoomDoor()
    {
        //Complete objective
        ObjectiveSystem.instance.CheckObjectiveInfo(new
        ObjectiveInfo("office.unlock_access_to_server_room",
        "office.find_hacking_floppy_disk"));

        //Set animator so the door opens
        serverRoomDoorAnimator.SetTrigger("OpenDoor");

        //Turn light gree
        Material[] _materials = lightOpen.materials;
        _materials[1] = greenOn;
        lightOpen.materials = _materials;

        //Turn the other light off
        _materials = lightClosed.materials;
        _materials[1] = redOff;
        lightClosed.materials = _materials;

        if (audioSource && activationSound)
        {
            audioSource.clip = activationSound;
            audioSource.Play();
        }

        //Do a save when opening the server room
        GameManager.instance.SaveQuickSave();
    }
}
