/*
 * Runs the player's gadgets. An outside caller drives MyUpdate each frame: it reads Rewired input,
 * fires the current gadget, and changes weapons through SetWeapon or ScrollWeapons. A weapon
 * change first sets currentWeaponID, then ChangeWeapon plays the Holster animation and waits for
 * WaitAnim to move weaponState off HolsterAnim before swapping view models, so CurrentWeapon
 * trails currentWeaponID until then. ForceWeapon skips that animation and swaps at once.
 * weaponState is shared by every routine here, and WaitAnim resets it to Idle unless a carried NPC
 * has set CarryGadget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerWeaponSystem : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one held here.
	/// </summary>
	public static PlayerWeaponSystem instance;
	public bool isDisabled;

	/// <summary>
	/// During a change this index is already the new weapon while CurrentWeapon is still the old
	/// one.
	/// </summary>
	public int currentWeaponID;
	public Weapons[] weapons;
	public Weapons CurrentWeapon { get; private set; }
	private bool Holstered { get; set; }
	public WeaponState weaponState;

	public float teleporterTimer;
	public float teleporterCooldown;

	public GameObject viewModels;

	[HideInInspector] public WeaponsEvent fireEvent;
	[HideInInspector] public WeaponsEvent weaponChangedEvent;
	[HideInInspector] public IntEvent weaponSelectEvent;
	private float invTimer;

	private Coroutine waitAnim;

	//Executes the code precisely when the weapon finishes its animation.  This is good for anything that must happen at the same time as the anim!
	public void StartWaitAnim(string animToWait, Animator animator = null) {
		switch (animToWait) {
			case "Reload":
				weaponState = WeaponState.Reload;
				break;
		}
		// Only one WaitAnim runs at a time, so an older wait cannot reset weaponState after a
		// newer animation starts.
		if (waitAnim != null)
			StopCoroutine(waitAnim);

		waitAnim = StartCoroutine(WaitAnim(animToWait, animator));
	}

	private void Awake() {
		instance = this;

		// Requires a non-empty weapons array, and a Gadget component on each view model.
		CurrentWeapon = weapons[0];

		foreach (Weapons weapon in weapons) {
			weapon.gadget = weapon.viewModel.GetComponent<Gadget>();
			weapon.gadget.weapon = weapon;
		}
	}

	private void Start() {
		teleporterTimer = teleporterCooldown;
	}

	public void MyUpdate() {

		if (isDisabled)
			return;

		// Counts up each enabled frame. Start sets it to teleporterCooldown.
		teleporterTimer += Time.deltaTime;

		// Press is tested before release, so at most one gadget action fires per frame.
		if (weaponState == WeaponState.Idle || weaponState == WeaponState.CarryGadget) {
			if (InputSystem.instance.playerRewired.GetButtonDown("Fire")) {
				CurrentWeapon.gadget.Fire();
				fireEvent.Invoke(CurrentWeapon);
			} else if (InputSystem.instance.playerRewired.GetButtonUp("Fire")) {
				CurrentWeapon.gadget.FireRelease();
				fireEvent.Invoke(CurrentWeapon);
			} else if (InputSystem.instance.playerRewired.GetButtonDown("AltFire")) {
				CurrentWeapon.gadget.FireAlternative();
				fireEvent.Invoke(CurrentWeapon);
			}
		}

		//We're done handling tool selection and firing, so return here if other inputs made up the state.
		if (weaponState == WeaponState.Holstered || weaponState == WeaponState.CarryGadget) {
			return;
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Next Weapon")) {
			ScrollWeapons(1);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Previous Weapon")) {
			ScrollWeapons(-1);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action1")) {
			SetWeapon(0);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action2")) {
			SetWeapon(1);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action3")) {
			SetWeapon(2);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action4")) {
			SetWeapon(3);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action5")) {
			SetWeapon(4);
		} else if (InputSystem.instance.playerRewired.GetButtonDown("Action6")) {
			SetWeapon(5);
		}
	}

	public void PickupShrunkenNpc() {
		currentWeaponID = 6;
		// ChangeWeapon runs up to its first yield and sets HolsterAnim. The next line then
		// overwrites that with CarryGadget, so its wait loop ends on the following frame and the
		// model swaps without waiting for the animation.
		WeaponChanged();
		weaponState = WeaponState.CarryGadget;
	}

	public void SetWeapon(WeaponType weaponType) {
		// WeaponType values are one above array indices, so value 3 selects index 2.
		SetWeapon((int)weaponType - 1);
	}

	public void SetWeapon(int weaponID) {
		// Pressing a slot again during its own holster animation is ignored, because the ID has
		// already changed.
		if (currentWeaponID == weaponID)
			return;

		if (!weapons[weaponID].isEnabled)
			return;

		//Ammo-based gadgets
		if (weaponID == 1 || weaponID == 2 || weaponID == 4 || weaponID == 5) {
			if (weapons[weaponID].ammo <= 0)
				return;
		}

		currentWeaponID = weaponID;

		weaponState = WeaponState.EquipAnim;
		WeaponChanged();
	}

	public void ForceWeapon(WeaponType weaponType) {
		Debug.Log("ForceWeapon: " + ((int)weaponType - 1));
		ForceWeapon((int)weaponType - 1);
	}

	public void ForceWeapon(int weaponID) {
		// Bypasses the enabled, ammo and same-weapon checks and the holster animation.
		// Holster(false) then shows the new model and plays Equip.
		if (CurrentWeapon.viewModel.activeSelf)
			CurrentWeapon.viewModel.SetActive(false);
		currentWeaponID = weaponID;
		CurrentWeapon = weapons[weaponID];
		Holster(false);
		weaponChangedEvent.Invoke(CurrentWeapon);
	}

	private void ScrollWeapons(int dir) {
		// The last array slot is never reached. With 7 weapons, going +1 from 5 gives 6, which
		// wraps to 0. Going -1 from 0 gives -1, which wraps to 5.
		int weaponTarget = currentWeaponID + dir;

		while (true) {
			if (weaponTarget >= weapons.Length - 1) //-1 because we skip guard dangle
				weaponTarget = 0;
			else if (weaponTarget < 0)
				weaponTarget = weapons.Length - 2;

			//Ammo-based gadgets
			if (weaponTarget == 1 || weaponTarget == 2 || weaponTarget == 4 || weaponTarget == 5) {
				// Empty or disabled ammo slots are stepped past in the same direction. Other slots
				// stop the loop, and SetWeapon checks whether they are enabled.
				if (weapons[weaponTarget].ammo <= 0 || !weapons[weaponTarget].isEnabled) {
					weaponTarget += dir;
					continue;
				}
					
			}
			break;
		}

		SetWeapon(weaponTarget);
	}

	private IEnumerator ChangeWeapon() {

		weaponState = WeaponState.HolsterAnim;
		CurrentWeapon.gadget.animator.SetTrigger("Holster");
		StartWaitAnim("Holster");

		// WaitAnim sets the state back to Idle (unless carrying) when the holster animation ends or
		// its object goes inactive. Until then the old view model stays visible.
		while (weaponState == WeaponState.HolsterAnim) {
			yield return null;
		}

		// If the player holstered during the animation, only the reference changes and the new
		// model stays hidden.
		if (!Holstered) {
			CurrentWeapon.gadget.Holster();
			CurrentWeapon.viewModel.SetActive(false);
			CurrentWeapon = weapons[currentWeaponID];
			CurrentWeapon.viewModel.SetActive(true);
			weaponChangedEvent.Invoke(CurrentWeapon);
		} else {
			CurrentWeapon = weapons[currentWeaponID];
		}
	}

	private IEnumerator WaitAnim(string animToWait, Animator animator) {
		// Waits a frame so the trigger set just before can change the animator's state before it
		// is sampled.
		yield return null;
		bool animPlaying = false;
		int animHash = Animator.StringToHash(animToWait);

		if (animator == null) {
			animator = CurrentWeapon.gadget.animator;
		}

		GameObject animatorObj = animator.gameObject;

		while (true) {

			//May be problematic with the idle anim, and probably other actions too.
			//We could just avoid waiting for them altogether.
			if (!animatorObj.activeInHierarchy) { break; }

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

			// First waits for the named state to start, then for it to leave or reach
			// normalizedTime 1. If the state never starts, only deactivating the object ends the
			// wait.
			if (!animPlaying)
				animPlaying = info.shortNameHash == animHash;
			else {
				if (info.shortNameHash != animHash || info.normalizedTime >= 1) { break; }
			}

			yield return null;
		}

		// A carried NPC keeps CarryGadget; its throw switches weapons, which ends it.
		if (weaponState != WeaponState.CarryGadget)
			weaponState = WeaponState.Idle;
	}

	public void Holster(bool holster = true) {
		if (holster) {
			CurrentWeapon.gadget.Holster();
			CurrentWeapon.viewModel.SetActive(false);
			weaponState = WeaponState.Holstered;
			// Stops WaitAnim so it cannot overwrite Holstered with Idle.
			if (waitAnim != null)
				StopCoroutine(waitAnim);
		} else {
			weaponState = WeaponState.EquipAnim;
			StartWaitAnim("Equip");
			CurrentWeapon.viewModel.SetActive(true);
			weaponChangedEvent.Invoke(CurrentWeapon);
		}

		Holstered = holster;
	}

	private void ChangeWeaponDelayed() {
		StartCoroutine(ChangeWeapon());
	}

	private void WeaponChanged() {
		if (weapons[currentWeaponID].isEnabled) {
			if (weaponState != WeaponState.Holstered && isActiveAndEnabled) {
				StartCoroutine(ChangeWeapon());
			} else {
				// When holstered or not active and enabled, the change is deferred by 0.1 seconds
				// through Invoke.
				Invoke("ChangeWeaponDelayed", 0.1f);
			}

			weaponSelectEvent.Invoke(currentWeaponID);
		}
	}

	//Toggle Weapon Viewmodels - Set active or not?
	public void ToggleViewModels(bool setEnabled) {
		viewModels.SetActive(setEnabled);
	}

	//Toggle Gadgets - Enable or disable
	public void ToggleGadgets(bool gadgetsEnabled) {
		foreach (Weapons weapon in weapons) {
			// GuardDangle keeps its enabled flag whatever is requested.
			if (weapon.weaponType == WeaponType.GuardDangle)
				continue;

			weapon.isEnabled = gadgetsEnabled;
		}

		isDisabled = !gadgetsEnabled;

		// Re-enabling always equips ShrinkRay.
		if (isDisabled)
			Holster(true);
		else
			ForceWeapon(WeaponType.ShrinkRay);

		ToggleViewModels(gadgetsEnabled);

		PlayerCanvas.instance.gameObject.SetActive(gadgetsEnabled);
	}

	public void ToggleGadget(WeaponType gadget, bool gadgetEnabled) {
		foreach (Weapons weapon in weapons) {
			if (weapon.weaponType == gadget) {
				weapon.isEnabled = gadgetEnabled;
				// Disabling a gadget only clears its flag. It does not holster the gadget if it is
				// current.
				if (gadgetEnabled) {
					isDisabled = false;
					ToggleViewModels(true);
					PlayerCanvas.instance.gameObject.SetActive(true);
					ForceWeapon(gadget);
				}
			}
		}
	}
}
