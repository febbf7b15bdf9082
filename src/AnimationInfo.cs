/*
 * Converts Animator parameter and state names to integer hashes once, when the class is first
 * used, so callers pass ints to the Animator instead of strings. A hash carries no parameter type,
 * so it serves for a bool, float, trigger or state alike. WeaponManager fires HOLSTER and
 * UNHOLSTER as triggers and also compares them with a layer's current state hash. Each string must
 * match the Animator Controller's name exactly, case included.
 */
using UnityEngine;

public static class AnimationInfo {
    /// <summary>
    /// The BOOL_ and FLOAT_ prefixes are naming only; the hashed string has no type, so the
    /// Animator's own parameter decides how a hash is treated.
    /// </summary>
    public static int BOOL_GRABBED_PANIC = Animator.StringToHash("grabbedPanic");
    public static int BOOL_SHRINK_PANIC = Animator.StringToHash("shrinkPanic");
    public static int BOOL_SQUATTING = Animator.StringToHash("squatting");
    public static int BOOL_AIMING = Animator.StringToHash("aiming");
    public static int BOOL_EATING = Animator.StringToHash("eating");
    public static int BOOL_WEAPON_EQUIPPED = Animator.StringToHash("weaponEquipped");
    public static int BOOL_IDLESIT = Animator.StringToHash("idleSit");
    public static int BOOL_PANIC = Animator.StringToHash("panic");
    public static int BOOL_MOVE = Animator.StringToHash("move");

    public static int FLOAT_VELY = Animator.StringToHash("vely");
    public static int FLOAT_VELX = Animator.StringToHash("velx");

    public static int BANANA_SLIP = Animator.StringToHash("bananaSlip");

    /// <summary>
    /// These are used both as trigger parameters and as state names, so the trigger and the state
    /// on layer index 1 must both be named exactly "holster" and "unholster".
    /// </summary>
    public static int HOLSTER = Animator.StringToHash("holster");
    public static int UNHOLSTER = Animator.StringToHash("unholster");

    public static int SHOOT = Animator.StringToHash("shoot");
    public static int RELOAD = Animator.StringToHash("reload");

    public static int SHRINK = Animator.StringToHash("shrink");
    public static int GET_UP_AFTER_SHRINK = Animator.StringToHash("getUpAfterShrink");
    public static int SHRINK_REALIZATION = Animator.StringToHash("shrinkRealization");

    public static int ACTIVATE_ALARM = Animator.StringToHash("activateAlarm");


    public static int CONFUSED = Animator.StringToHash("confused");
    public static int START_SMOKING = Animator.StringToHash("startSmoking");
    public static int END_SMOKING = Animator.StringToHash("endSmoking");

    public static int THINK = Animator.StringToHash("think");

    /// <summary>
    /// The TESTO_ prefix is not part of the hashed names, which are the plain words.
    /// </summary>
    public static int TESTO_SEARCH = Animator.StringToHash("search");
    public static int TESTO_PUNCH = Animator.StringToHash("punch");
    public static int TESTO_SMASH = Animator.StringToHash("smash");

    public static int TOILET_SIT_DOWN = Animator.StringToHash("toiletSitDown");
    public static int BOOL_TOILET_SITTING = Animator.StringToHash("toiletSitting");
    public static int TOILET_GET_UP = Animator.StringToHash("toiletGetUp");
    /// <summary>
    /// From here the names start with capitals; hashing is case sensitive, so "Idle" and "idle"
    /// would be different parameters.
    /// </summary>
    public static int IDLE = Animator.StringToHash("Idle");
    public static int OPEN = Animator.StringToHash("Open");
    public static int CLOSE = Animator.StringToHash("Close");
    public static int HALT = Animator.StringToHash("Halt");
    public static int WORRIED = Animator.StringToHash("Worried");
    public static int INQUSITIVE = Animator.StringToHash("Inqusitive");
    public static int SIT = Animator.StringToHash("Sit");
    public static int DJ = Animator.StringToHash("DJ");
    public static int DJFROGHEAD = Animator.StringToHash("DJFrogHead");

    public static int DANCING = Animator.StringToHash("Dancing");

    public static int IDLESITARMCHAIR = Animator.StringToHash("IdleSitArmChair");
    public static int IDLESITROUNDSOFA = Animator.StringToHash("IdleSitRoundSofa");
    public static int IDLESITEDGYSOFA = Animator.StringToHash("IdleSitEdgySofa");
    public static int IDLESITEDGYSOFAHALFLEAN = Animator.StringToHash("IdleSitEdgySofaHalfLean");
}
