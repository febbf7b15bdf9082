/*
 * Shows a timed popup naming a newly unlocked hidden or story collectible. Initialize must run
 * first, because it publishes the static instance that CollectibleSerialization calls and hides
 * both canvases. Each Show closes the other kind's popup, sets the name text, plays the open state
 * and schedules its own close after showPopupDuration. The two close flags keep each close
 * animation from replaying.
 */
using UnityEngine;
using TMPro;

public class CollectiblePopup : MonoBehaviour
{
    public static CollectiblePopup instance;
    public CollectibleDataSO collectibleDataSO;
    
    [SerializeField]
    private float showPopupDuration;
    [SerializeField]
    private GameObject hiddenCollectibleCanvas;
    [SerializeField]
    private GameObject storyCollectibleCanvas;
    [SerializeField]
    private TextMeshProUGUI hiddenCollectibleNameText;
    [SerializeField]
    private TextMeshProUGUI storyCollectibleNameText;
    [SerializeField]
    private Animator animator;
    
    /// <summary>
    /// True once the hidden popup's close state has been played, and reset by Show, so false means
    /// open or never shown; both flags start false, so the first Show of either kind also plays the
    /// other kind's close state.
    /// </summary>
    private bool closeHiddenPopup;
    private bool closeStoryPopup;
    
    private readonly int openHiddenCollectible = Animator.StringToHash("HiddenCollectiblePopupOpen");
    private readonly int closeHiddenCollectible = Animator.StringToHash("HiddenCollectiblePopupClose");
    private readonly int openStoryCollectible = Animator.StringToHash("StoryCollectiblePopupOpen");
    private readonly int closeStoryCollectible = Animator.StringToHash("StoryCollectiblePopupClose");

    public void Initialize()
    {
        instance = this;
        hiddenCollectibleCanvas.SetActive(false);
        storyCollectibleCanvas.SetActive(false);
    }

    public void Show(HiddenCollectible collectible)
    {
        closeHiddenPopup = false;
        if (!closeStoryPopup) CloseStoryCollectiblePopup();

        foreach (var foundCollectible in collectibleDataSO.hiddenCollectibles)
        {
            // When no entry matches, the name text keeps whatever it showed last.
            if (foundCollectible.hiddenCollectible != collectible) continue;
            
            hiddenCollectibleNameText.text = foundCollectible.name;
            break;
        }

        hiddenCollectibleCanvas.SetActive(true);
        // Hidden popup states run on animator layer 1 and story popup states on layer 2.
        animator.Play(openHiddenCollectible, 1);

        Invoke("CloseHiddenCollectiblePopup", showPopupDuration);
    }
    
    public void Show(StoryCollectible collectible)
    {
        closeStoryPopup = false;
        if (!closeHiddenPopup) CloseHiddenCollectiblePopup();

        foreach (var foundCollectible in collectibleDataSO.storyCollectibles)
        {
            if (foundCollectible.storyCollectible != collectible) continue;
            
            storyCollectibleNameText.text = foundCollectible.name;
            break;
        }

        storyCollectibleCanvas.SetActive(true);
        animator.Play(openStoryCollectible, 2);

        Invoke("CloseStoryCollectiblePopup", showPopupDuration);
    }

    public void CloseHiddenCollectiblePopup()
    {
        if (closeHiddenPopup) return;
        
        closeHiddenPopup = true;
        animator.Play(closeHiddenCollectible, 1);
    }
    
    public void CloseStoryCollectiblePopup()
    {
        if (closeStoryPopup) return;
        
        closeStoryPopup = true;
        animator.Play(closeStoryCollectible, 2);
    }
}
