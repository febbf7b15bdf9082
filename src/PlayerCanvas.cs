/*
 * Player HUD that shows the selected weapon slot, its ammo or teleporter cooldown, the
 * stand/crouch icon in normal and shrunk forms, and a health fill on the hurt icons. Gameplay code
 * calls the public *Event methods through the static instance. Each frame it reads the player's
 * weapon system to fill the cooldown slider and to show, hide or dim the weapon slots. Selecting a
 * weapon restarts a coroutine that fades the inventory group in, holds it, then fades it out.
 */
using System.Collections;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCanvas : HUDBase {
	public static PlayerCanvas instance;

	[Header("Settings")]
	[SerializeField] float waitBeforeFade;
	[SerializeField] float fadeInDuration;
	[SerializeField] float fadeOutDuration;

	[Header("HUD elements")]
	[SerializeField] ItemPanel[] itemPanels;
	/// <summary>
	/// Indexed in step with PlayerWeaponSystem.instance.weapons, so slot i shows weapon i.
	/// </summary>
	[SerializeField] CanvasGroup[] itemPanelGroups;
	[SerializeField] GameObject objAmmoPanel;
	[SerializeField] GameObject objCooldownPanel;
	[SerializeField] LocalizeTextMeshProText tmpAmmoHeaderLocalize;
	[SerializeField] TextMeshProUGUI tmpAmmoCounter;
	[SerializeField] GameObject normalCrouchElement;
	[SerializeField] GameObject shrunkCrouchElement;

	[SerializeField] Image imgStandCrouch;
	[SerializeField] Image imgStandCrouchHurt;

	[SerializeField] Image imgStandCrouchShrunk;
	[SerializeField] Image imgStandCrouchShrunkHurt;
	[SerializeField] Image imgStandCrouchShrunkShadow;

	[SerializeField] CanvasGroup inventoryCanvasGroup;
	[SerializeField] Slider cooldownSlider;

	[Header("Crouch icons")]
	[SerializeField] Sprite spriteStand;
	[SerializeField] Sprite spriteCrouch;

	/// <summary>
	/// Starts at 0, matching the panel that Start selects.
	/// </summary>
	int lastWeaponId;

	Coroutine fadeRoutine;
	/// <summary>
	/// True only while FadeInOut is running, so StopCoroutine is only called on a live routine.
	/// </summary>
	bool fading;

	protected override void Awake() {
		base.Awake();
		instance = this;
    }

    void Start () {
		StartFadeRoutine();
		// Slot 0 starts selected, in line with lastWeaponId's starting value.
		itemPanels[0].animator.SetBool("Selected", true);
    }

	void Update()
	{
		// A timer of 1.5 against a cooldown of 3 fills the slider halfway.
		cooldownSlider.value = Player.instance.playerWeaponSystem.teleporterTimer / Player.instance.playerWeaponSystem.teleporterCooldown;

		UpdateElementTransparencies();
    }

	void UpdateElementTransparencies()
	{
		for (int i = 0; i < itemPanelGroups.Length; i++)
		{
			// A slot's object is switched on or off only when it differs from the weapon's enabled
			// flag.
			if (PlayerWeaponSystem.instance.weapons[i].isEnabled != itemPanelGroups[i].gameObject.activeSelf)
			{
				itemPanelGroups[i].gameObject.SetActive(PlayerWeaponSystem.instance.weapons[i].isEnabled);
			}

			if (PlayerWeaponSystem.instance.weapons[i].isEnabled)
			{
				switch (i)
				{
					// Only these slots dim to half alpha at zero ammo; the others keep whatever
					// alpha they have.
					case 1:
					case 2:
					case 4:
					case 5:
						itemPanelGroups[i].alpha = PlayerWeaponSystem.instance.weapons[i].ammo == 0 ? 0.5f : 1f;
						break;
				}
			}
		}
	}
	
	public void WeaponSelectEvent(int weaponId) {
		// Ids outside the panel array skip the animator calls but are still stored as the last
		// selection.
		if (lastWeaponId >= 0 && lastWeaponId < itemPanels.Length) { 	// Handle last panel
			itemPanels[lastWeaponId].animator.SetBool("Selected", false);
		}
		if (weaponId >= 0 && weaponId < itemPanels.Length) {			// Handle selected panel
			itemPanels[weaponId].animator.SetBool("Selected", true);
		}

		lastWeaponId = weaponId;

		StartFadeRoutine();
	}

	public void WeaponChangedEvent(Weapons weapon) {
		// Left empty for weapon types with no case below, so the header keeps its previous text.
		string name = string.Empty;

		if (weapon.weaponType == WeaponType.Teleporter)
		{
			// The teleporter shows the cooldown slider in place of the ammo panel; every other
			// weapon shows the ammo panel.
			if (objAmmoPanel.activeSelf)
				objAmmoPanel.SetActive(false);
			if (!objCooldownPanel.activeSelf)
				objCooldownPanel.SetActive(true);
		}
		else
		{
			if (!objAmmoPanel.activeSelf)
				objAmmoPanel.SetActive(true);
			if (objCooldownPanel.activeSelf)
				objCooldownPanel.SetActive(false);
		}


        switch (weapon.weaponType)
        {
			case WeaponType.ShrinkRay:
				name = "Ammo";
				break;
			
			case WeaponType.AirbagMine:
				name = "Mines";
				break;

			case WeaponType.Banana:
				name = "Bananas";
				break;

			case WeaponType.Stopwatch:
				name = "Stopwatches";
				break;

			case WeaponType.Spytacles:
				name = "Spytacles";
				break;
        }

		if (weapon.weaponType != WeaponType.Teleporter && name.Length > 1)
		{
			// For a banana this gives the key "Menu.Bananas".
			tmpAmmoHeaderLocalize.localizationKey = string.Format("Menu.{0}", name);
			tmpAmmoHeaderLocalize.Localize();
		}
		// Runs for every weapon, the teleporter included, even though its ammo panel is hidden.
		AmmoCountUpdateEvent(weapon);
	}

	public void AmmoCountUpdateEvent(Weapons weapon) {
		tmpAmmoCounter.text = weapon.ammo.ToString();
	}

	public void CrouchToggleEvent(bool crouch) {
		// All five icons take the same sprite, so the normal, hurt, shrunk and shadow layers stay
		// aligned.
		imgStandCrouch.sprite = (crouch)? spriteCrouch : spriteStand;
		imgStandCrouchHurt.sprite = (crouch) ? spriteCrouch : spriteStand;
		imgStandCrouchShrunk.sprite = (crouch) ? spriteCrouch : spriteStand;
		imgStandCrouchShrunkHurt.sprite = (crouch) ? spriteCrouch : spriteStand;
		imgStandCrouchShrunkShadow.sprite = (crouch) ? spriteCrouch : spriteStand;
	}

	public void PlayerShrinkEvent(bool shrink)
	{
		// Exactly one of the two icon groups is active at a time.
		normalCrouchElement.SetActive(!shrink);
		shrunkCrouchElement.SetActive(shrink);
	}

    void StartFadeRoutine() {
		if (fading) {
			StopCoroutine(fadeRoutine);
		}
		// A restart resumes from the current alpha, so a visible group stays up and only the hold
		// and fade-out start over.
		fadeRoutine = StartCoroutine("FadeInOut");
	}

	/// <summary>
	/// Image.fillAmount spans 0 to 1, so the amount sets how much of each hurt icon is filled.
	/// </summary>
	public void SetHealthValueForHurtSprite(float amount) {
		imgStandCrouchHurt.fillAmount = amount;
		imgStandCrouchShrunkHurt.fillAmount = amount;
	}

	#region Coroutine
    /// <summary>
    /// Uses unscaled time, so the fade still runs when timeScale is 0; a fadeInDuration of 0.5
    /// takes alpha from 0 to 1 in about half a second.
    /// </summary>
    IEnumerator FadeInOut() 
	{
		fading = true;
		// FadeIn
		while (inventoryCanvasGroup.alpha < 1f) {
			inventoryCanvasGroup.alpha += Time.unscaledDeltaTime /fadeInDuration;
			yield return null;
		}
		// Wait
		float timer = waitBeforeFade;
		while (timer > 0) {
			yield return null;
			timer -= Time.unscaledDeltaTime;
		}
		// FadeOut
		while (inventoryCanvasGroup.alpha > 0f) {
			inventoryCanvasGroup.alpha -= Time.unscaledDeltaTime /fadeOutDuration;
			yield return null;
		}
		fading = false;
	}
	#endregion
}
