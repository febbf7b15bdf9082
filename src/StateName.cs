/// <summary>
/// AI state names with None as the zero default, covering guarding, searching, panic, shrinking,
/// routines such as smoking or work, and specialised variants.
/// </summary>
public enum StateName
{
	None, AlertGuard, Chase, Coffee, Combat, Confused, EatInTrain, FloatInToilet,
	GetUpFromRagdoll, Grabbed, HolsterWeapon, InitiateAlarm, KnockedDown, Patrol,
	RunAroundInPanic, Search, ShrinkPanic, Shrink, Smoking, TakeDown, Toilet,
	UnholsterWeapon, Unshink, Work, CivilianPanic, TestoSearch, TestoChase, TestoAttack, IdleSit
}
