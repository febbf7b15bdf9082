/// <summary>
/// States of the mech boss behaviour: rotating, scanning, chasing and stopping a chase.
/// </summary>
public enum MechBossState { RotateAround, ScanGuard, ChasePlayer, StopChase }
