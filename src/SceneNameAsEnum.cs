/// <summary>
/// Identifies each scene by enum value, twelve in all, numbered from zero.
/// </summary>
public enum SceneNameAsEnum
{
	Train, Office, Archives, ArchivesBoss, Labs, LabsRedux,
	GeneralFatResidence, LabsWarehouse, Rocket, Operation,
	Home, Quaternion
}
